/*
 * Lists the workflow's variables for the editor's value type as a MultiSelectCollectionView of
 * VariableItem for the picker to bind to. Changes to the view's selected items are mirrored into
 * Content as InputVariablePickupReference entries by a collection-changed handler. Search narrows
 * the same view with a wildcard filter. Validation drops Content entries whose names are no longer
 * in the list. Helpers that cast DataContext to the collection view do nothing when it isn't one.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Valnonex.Workflows.Activities.Common;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup
{
    public class VariableBrowsePickupViewModel :
        ArgumentContentViewModel<PickupEditorArgumentsAttribute, PickupReference>, ISearchItemsContainer
    {
        /// <summary>
        /// Model item of the edited activity; LoadDataContext reads the variables through it.
        /// </summary>
        private readonly ModelItem _modelItem;
        /// <summary>
        /// Raw keyword of the last search, which may be null, kept so the same filter can be
        /// reapplied later.
        /// </summary>
        private string _lastKeyword;

        private VariableItem _selectedVariableItem;

        #region constructor

        public VariableBrowsePickupViewModel(
            ModelItemArgumentContentRequest<PickupEditorArgumentsAttribute, PickupReference> argumentContentRequest)
            : base(argumentContentRequest)
        {
            _modelItem = argumentContentRequest.ActivityModelItem;
        }

        #endregion

        #region properties

        /// <summary>
        /// A non-null selection marks the content current. Clearing the selection leaves
        /// IsContentObsolete unchanged. DataContext change is raised too, so bindings re-read it.
        /// </summary>
        public VariableItem SelectedVariableItem
        {
            get { return _selectedVariableItem; }
            set
            {
                _selectedVariableItem = value;
                if (_selectedVariableItem != null)
                    IsContentObsolete = false;
                RaisePropertyChanged("SelectedVariableItem");
                RaisePropertyChanged("DataContext");
            }
        }

        /// <summary>
        /// The getter always returns null; only setting has an effect. Setting a reference removes
        /// the first selected item with the same name, which fires the collection-changed handler
        /// and rebuilds Content. If no item has that name, nothing is removed.
        /// </summary>
        public InputVariablePickupReference UnSelectContent
        {
            get { return null; }
            set
            {
                var dataContext = DataContext as MultiSelectCollectionView<VariableItem>;
                if (dataContext != null && value != null)
                {
                    dataContext.SelectedItems.Remove(
                        dataContext.SelectedItems.FirstOrDefault(p => p.Name == value.Name));
                }
            }
        }

        /// <summary>
        /// Runs only in single-selection mode. It reapplies the last keyword filter, then selects
        /// the first item whose name equals name, or null if none does.
        /// </summary>
        public void SelectVariableAfterVariableCreation(string name)
        {
            if (!AllowMultiSelection)
            {
                Search(_lastKeyword);
                var dataContext = DataContext as MultiSelectCollectionView<VariableItem>;
                if (dataContext != null)
                {
                    SelectedVariableItem = dataContext.FirstOrDefault(item => item.Name == name);
                }
            }
        }

        protected override object LoadDataContext()
        {
            var variableManager = new WorkflowVariableManager(_modelItem);
            var variables = variableManager.GetVariables(ArgumentDirection.In, EditorArguments.ValueType, false);

            // Each pair becomes an item, with the key as Name and the value as ReferenceItem.
            var list = (from pair in variables
                        select new VariableItem
                        {
                            Name = pair.Key,
                            ReferenceItem = pair.Value
                        })
                .ToList();

            var multiSelectCollection = new MultiSelectCollectionView<VariableItem>(list);
            // Each InputVariablePickupReference in Content whose name is missing from the list
            // adds a message to ErrorMessage, joined by CRLF. The loop runs from last to first, so
            // the messages come out in reverse order of Content.
            if (Content != null && Content.Any())
            {
                var copyContentList = new List<PickupReference>(Content);
                var cont = copyContentList.Count;
                for (var i = cont - 1; i > -1; i--)
                {
                    var objectReference = copyContentList[i] as InputVariablePickupReference;
                    if (objectReference != null)
                    {
                        var findObject = multiSelectCollection.FirstOrDefault(it => it.Name == objectReference.Name);
                        if (findObject == null)
                        {
                            var incorrectValue = string.Format(Resources.ItemIsNotUsed, objectReference.Name);
                            ErrorMessage += (string.IsNullOrEmpty(ErrorMessage)
                                ? incorrectValue
                                : string.Format("\r\n{0}", incorrectValue));
                        }
                    }
                }
                AddSelectedItems(multiSelectCollection, Content);
            }

            // The handler is attached only after the initial selection, so restoring the saved
            // selection does not rebuild Content.
            multiSelectCollection.SelectedItems.CollectionChanged += SelectedItemsCollectionChanged;

            return multiSelectCollection;
        }

        /// <summary>
        /// Each matching item is moved to index 0 in turn, so the last reference ends up first. For
        /// Content [a, b], the view starts b, a.
        /// </summary>
        private void AddSelectedItems(MultiSelectCollectionView<VariableItem> multiSelectCollection,
            IEnumerable<PickupReference> list)
        {
            foreach (var variable in list)
            {
                var inputVariablePickupReference = (InputVariablePickupReference) variable;
                if (inputVariablePickupReference != null)
                {
                    var selectVariable =
                        multiSelectCollection.FirstOrDefault(p => p.Name == inputVariablePickupReference.Name);
                    if (selectVariable != null)
                    {
                        multiSelectCollection.Move(multiSelectCollection.IndexOf(selectVariable), 0);
                        multiSelectCollection.SelectedItems.Add(selectVariable);
                    }
                }
            }
        }

        /// <summary>
        /// Any add or remove rebuilds Content from the whole selected set rather than applying the
        /// change alone.
        /// </summary>
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var selectedRows = (ObservableCollection<VariableItem>) sender;
            CreateContent(selectedRows);
            RaisePropertyChanged("SelectedObjects");
        }

        /// <summary>
        /// The existing list is cleared and reused, or a new one is created when Content is null.
        /// An empty selection marks the content obsolete. Null rows are skipped.
        /// </summary>
        private void CreateContent(ObservableCollection<VariableItem> selectedRows)
        {
            if (Content == null)
            {
                Content = new List<PickupReference>();
            }
            else
            {
                Content.Clear();
            }
            IsContentObsolete = selectedRows.Count <= 0;
            foreach (var selectRow in selectedRows)
            {
                if (selectRow != null)
                {
                    AssignNewContent(selectRow);
                }
            }
            RaisePropertyChanged("Content");
        }

        private void AssignNewContent(VariableItem selectedRow)
        {
            var inputVariablePickupReference = new InputVariablePickupReference
            {
                Name = selectedRow.Name
            };
            Content.Add(inputVariablePickupReference);
        }

        /// <summary>
        /// Returns a fresh copy on each read, so callers can't change Content through it; returns
        /// null when Content is null.
        /// </summary>
        public ObservableCollection<PickupReference> SelectedObjects
        {
            get { return Content != null ? new ObservableCollection<PickupReference>(Content) : null; }
        }

        /// <summary>
        /// Multi-selection needs both the MultiSelect flag and an array result. SelectionMode and
        /// IsSelectionBoxVisible test the same condition, so all three change together.
        /// </summary>
        public bool AllowMultiSelection
        {
            get
            {
                return (EditorArguments.MultiSelect && IsResultValueArray);
            }
        }

        public SelectionMode SelectionMode
        {
            get
            {
                return (EditorArguments.MultiSelect && IsResultValueArray) ? SelectionMode.Multiple : SelectionMode.Single;
            }
        }

        public System.Windows.Visibility IsSelectionBoxVisible
        {
            get
            {
                return (EditorArguments.MultiSelect && IsResultValueArray) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// The raw keyword is stored before null becomes empty. Keyword and names are both
        /// upper-cased, so matching ignores case.
        /// </summary>
        public void Search(string keyword)
        {
            _lastKeyword = keyword;
            if (keyword == null)
            {
                keyword = string.Empty;
            }
            keyword = keyword.ToUpper();
            var view = CollectionViewSource.GetDefaultView(DataContext);
            // The filter keeps an item when the builder matches its upper-cased name against two
            // wildcard patterns. For keyword "cu", those are "CU*" and "CU%", the second built
            // with '_' and '%' passed to the matcher. Objects that are not VariableItem are
            // hidden.
            view.Filter = delegate (object obj)
            {
                var varItem = obj as VariableItem;
                if (varItem != null)
                {
                    // summarize each searching condition   
                    var builder = new StringMatcherBuilder(
                        new WildcardMatcher(keyword + "*"),
                        new WildcardMatcher(keyword + "%", '_', '%'));

                    return builder.IsMatch(varItem.Name.ToUpper());
                }
                return false;
            };
            // Refresh reapplies the new filter to the items already in the view.
            view.Refresh();
        }

        #endregion Search

        #region Commands

        /// <summary>
        /// Choosing an item saves at once only in single-selection mode; in multi-selection mode
        /// the user keeps picking.
        /// </summary>
        protected override void SelectItemCommandExecute(object obj)
        {
            if (!AllowMultiSelection)
            {
                SaveCommand.Execute(this);
            }
        }

        /// <summary>
        /// A mandatory argument whose content is obsolete may still be saved; otherwise the base
        /// rule decides.
        /// </summary>
        protected override bool OnSaveCanExecute(object obj)
        {
            if (EditorArguments.IsMandatory && IsContentObsolete)
                return true;
            return base.OnSaveCanExecute(obj);
        }
        #endregion Commands

        #region Validate

        /// <summary>
        /// The loop walks a copy backward, so RemoveAt(i) never shifts an index not yet visited.
        /// For Content [a, x, b] with x missing from the list, x is reported and Content becomes
        /// [a, b]. The content is marked obsolete only if something was dropped.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            try
            {
                var dataContext = DataContext as MultiSelectCollectionView<VariableItem>;
                if (dataContext != null && Content != null)
                {
                    var copyContentList = new List<PickupReference>(Content);
                    var cont = copyContentList.Count;
                    for (var i = cont - 1; i > -1; i--)
                    {
                        var objectReference = copyContentList[i] as InputVariablePickupReference;
                        if (objectReference != null)
                        {
                            var findObject = dataContext.FirstOrDefault(it => it.Name == objectReference.Name);
                            if (findObject == null)
                            {
                                var incorrectValue = string.Format(Resources.ItemIsNotUsed, objectReference.Name);
                                ErrorMessage += (string.IsNullOrEmpty(ErrorMessage)
                                    ? incorrectValue
                                    : string.Format("\r\n{0}", incorrectValue));
                                copyContentList.RemoveAt(i);
                            }
                        }
                    }
                    if (copyContentList.Count != Content.Count)
                    {
                        IsContentObsolete = true;
                        Content = copyContentList;
                    }
                }
            }
            finally
            {
                // In finally, so the visitor receives the view model even if the check throws.
                errorMessageVisitor.Accept(this);
            }
        }
        #endregion

        /// <summary>
        /// Setting SelectedVariableItem to null does not touch IsContentObsolete, so the flag is
        /// set explicitly after Content is dropped.
        /// </summary>
        protected override void ClearSelectedObjectsCollection()
        {
            SelectedVariableItem = null;
            Content = null;
            IsContentObsolete = true;
        }
    }
}
