/*
 * Lets the user pick objects from a static tree and stores them as StaticObjectReference entries
 * tied to the first target schema object. SelectedObjects drives everything: each change to it
 * clears and rebuilds Content from the current selection and raises change notifications for
 * Content, DataContext and SelectedObjects. LoadDataContext restores the selection from saved
 * Content and returns a new top tree item as the data context. Validation asks the data service
 * whether the selected IDs still exist and reports the missing ones. Tree clicks reach subscribers
 * through SelectItemCommand and the SelectedItemChanged event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

using Valnonex.Contracts.Platform.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    public class StaticTreeBrowseObjectViewModel :
        ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>
    {
        private readonly ICommand _selectItemCommand;
        /// <summary>
        /// Guards the additions and removals on SelectedObjects made in this class.
        /// </summary>
        private object _padLock = new object();

        /// <summary>
        /// The constructor subscribes to this instance only; a collection assigned later through
        /// the setter does not rebuild Content.
        /// </summary>
        private ObservableCollection<IStaticTreeViewItemViewModel> _selectedObjects =
            new ObservableCollection<IStaticTreeViewItemViewModel>();

        public StaticTreeBrowseObjectViewModel(
            ArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> argumentContentRequest)
            : base(argumentContentRequest)
        {
            _selectItemCommand = new DelegateCommand(OnSelectItemCommandExecute);
            // Every add, remove or clear on the selection rebuilds Content.
            SelectedObjects.CollectionChanged += SelectedItemsCollectionChanged;
        }

        /// <summary>
        /// Occurs when [selected item changed].
        /// </summary>
        public event Action<TreeViewItemViewModel> SelectedItemChanged;

        /// <summary>
        /// Gets the select item command.
        /// </summary>
        /// <value>
        /// The select item command.
        /// </value>
        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand; }
        }

        /// <summary>
        /// Called when [select item command execute].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnSelectItemCommandExecute(object obj)
        {
            // A parameter that is not a TreeViewItemViewModel reaches subscribers as null.
            OnSelectedItemChanged(obj as TreeViewItemViewModel);
        }

        /// <summary>
        /// Called when [selected item changed].
        /// </summary>
        /// <param name="treeViewItemViewModel">The tree view item view model.</param>
        private void OnSelectedItemChanged(TreeViewItemViewModel treeViewItemViewModel)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(treeViewItemViewModel);
            }
        }

        /// <summary>
        /// Selecteds the items collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The notifications below are raised even when the sender is not the expected
            // collection type.
            var treeViewItemViewModels = sender as ObservableCollection<IStaticTreeViewItemViewModel>;

            if (treeViewItemViewModels != null)
            {
                CreateContent(treeViewItemViewModels);
            }


            RaisePropertyChanged("Content");
            RaisePropertyChanged("DataContext");
            RaisePropertyChanged("SelectedObjects");
        }

        /// <summary>
        /// Creates the content.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        private void CreateContent(IList<IStaticTreeViewItemViewModel> selectedItems)
        {
            // Reuses the existing list, so it is emptied and refilled rather than replaced.
            if (Content == null)
            {
                Content = new List<ObjectReference>();
            }
            else
            {
                Content.Clear();
            }

            // An empty selection marks the content obsolete, e.g. after the last item is removed.
            IsContentObsolete = selectedItems.Count <= 0;

            foreach (IStaticTreeViewItemViewModel item in selectedItems)
            {
                if (item == null)
                {
                    continue;
                }

                AssignNewContent(item);
            }
        }

        /// <summary>
        /// Assigns the new content.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        private void AssignNewContent(IStaticTreeViewItemViewModel item)
        {
            StaticObjectReference staticObjectReference = CreateStaticObjectReference(item);

            Content.Add(staticObjectReference);
        }

        /// <summary>
        /// Every item gets the descriptor of TargetCIs[0], so at least one target is required.
        /// item.Id must parse as a Guid, or the Guid constructor throws.
        /// </summary>
        private StaticObjectReference CreateStaticObjectReference(IStaticTreeViewItemViewModel item)
        {
            var staticObjectReference = new StaticObjectReference
            {
                ResultSchemaObject = new SchemaObjectDescriptor(EditorArguments.TargetCIs[0].ObjectId,
                    EditorArguments.TargetCIs[0].SchemaObjectType, EditorArguments.TargetCIs[0].SchemaObjectName),
                DisplayString = item.DisplayString,
                Id = new Guid(item.Id)
            };
            return staticObjectReference;
        }

        public bool AllowMultiSelection
        {
            get { return EditorArguments.MultiSelect && IsResultValueArray; }
        }

        protected override object LoadDataContext()
        {
            return GetData();
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        private object GetData()
        {
            // Without BaseCI there is no tree and no restored selection, and the data context is
            // null.
            if (EditorArguments.BaseCI == null) return null;

            if (Content != null && Content.Any())
            {
                ObjectReference[] objectReferenceArray = Content.ToArray();

                // Iterates over a snapshot because each Add below triggers a rebuild that clears
                // Content. Each entry is cast to StaticObjectReference, so any other reference
                // kind would throw.
                foreach (StaticObjectReference staticObjectReference in objectReferenceArray)
                {
                    IStaticTreeViewItemViewModel staticTreeViewItem =
                        new StaticTreeViewItemViewModel(
                            EditorArguments.BaseCI,
                            staticObjectReference.DisplayString,
                            string.Empty,
                            EditorArguments.ParentExpression,
                            EditorArguments.Filter,
                            null,
                            false);
                    staticTreeViewItem.Id = staticObjectReference.Id.ToString();

                    // Entries with an empty Guid are not restored, and once any other item is
                    // added, the rebuilt Content no longer holds them.
                    if (staticObjectReference.Id == Guid.Empty) continue;

                    lock (_padLock)
                    {
                        SelectedObjects.Add(staticTreeViewItem);
                    }
                }
            }


            // Returned whether or not any selection was restored.
            var topItem = new TopStaticTreeViewItemViewModel(
                EditorArguments.BaseCI, string.Empty, EditorArguments.ParentExpression, EditorArguments.Filter, null,
                false);

            return topItem;
        }

        public Visibility IsSelectionBoxVisible
        {
            get { return AllowMultiSelection ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The getter always returns null, so each assignment acts as a removal request. It matches
        /// by the Id string and unchecks the item before removing it; the removal then rebuilds
        /// Content.
        /// </summary>
        public IStaticTreeViewItemViewModel UnSelectContent
        {
            get { return null; }
            set
            {
                if (SelectedObjects == null || value == null) return;

                lock (_padLock)
                {
                    var selectedObject =
                        SelectedObjects.FirstOrDefault(p => p.Id == value.Id) as
                            StaticTreeViewItemViewModel;

                    if (selectedObject != null)
                    {
                        if (selectedObject.IsChecked)
                            selectedObject.IsChecked = false;
                        SelectedObjects.Remove(selectedObject);
                    }
                }
            }
        }

        public ObservableCollection<IStaticTreeViewItemViewModel> SelectedObjects
        {
            get { return _selectedObjects; }
            set { _selectedObjects = value; }
        }

        /// <summary>
        /// Clearing triggers a rebuild that leaves Content empty and marks it obsolete; a
        /// multi-select view used as the data context is cleared too.
        /// </summary>
        protected override void ClearSelectedObjectsCollection()
        {
            SelectedObjects.Clear();
            var multiSelectCollection =
                DataContext as MultiSelectCollectionView<JsonDataRow>;
            if (multiSelectCollection != null)
            {
                multiSelectCollection.SelectedItems.Clear();
            }
        }

        public bool IsBaseCiUsed
        {
            get { return EditorArguments.BaseCI != null; }
        }

        public string DynamicExpressionSelectBarTitle
        {
            get
            {
                return AllowMultiSelection
                    ? Resources.ExpressionSelectBarMultiple
                    : Resources.ExpressionSelectBarSingle;
            }
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            if (EditorArguments.IsMandatory && IsContentObsolete) return true;

            return base.OnSaveCanExecute(obj);
        }

        /// <summary>
        /// CheckContent runs first so the visitor sees any error message it sets, and the base
        /// validation runs last.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            CheckContent();
            errorMessageVisitor.Accept(this);
            base.OnValidate(errorMessageVisitor);
        }

        private void CheckContent()
        {
            if (SelectedObjects.Count > 0)
            {
                // Quotes inside IDs are doubled; for IDs a and b the filter becomes "ID in
                // ('a','b')".
                var filter = new StringBuilder("ID in (");
                foreach (StaticTreeViewItemViewModel item in SelectedObjects)
                {
                    filter.AppendFormat("'{0}',", (item.Id ?? string.Empty).Replace("'", "''"));
                }
                // Drops the trailing comma left by the loop; the outer check ensures at least one
                // ID was appended.
                filter.Remove(filter.Length - 1, 1);
                filter.Append(")");

                var itemsResult = DataServiceClient.GetFragmentList(
                        EditorArguments.TargetCIs[0].SchemaObjectName,
                        filter.ToString(), null, 0, 9999, "DisplayExpression,DESC");

                // A failed service call replaces any earlier error message.
                if (!itemsResult.IsValid)
                {
                    this.ErrorMessage = itemsResult.ErrorMessage;
                }
                else if (itemsResult.Result != null && itemsResult.Result.Length != SelectedObjects.Count)
                {
                    // Reached only when the number of rows returned differs from the selection
                    // count; equal counts skip the per-item check. Each Content reference whose Id
                    // matches no returned ID row adds one line to ErrorMessage.
                    var notFoundContent = new List<ObjectReference>(Content);

                    int cnt = notFoundContent.Count;
                    // Walks backwards so RemoveAt does not shift entries that have not been
                    // visited yet.
                    for (int i = cnt - 1; i > -1; i--)
                    {
                        var staticObjectReference = notFoundContent[i] as StaticObjectReference;
                        if (staticObjectReference == null) continue;
                        JsonDataRow item =
                            itemsResult.Result.FirstOrDefault(
                                p => p.Row["ID"].ToString() == staticObjectReference.Id.ToString());
                        if (item == null)
                        {
                            string message = string.Format(Resources.ItemIsNotUsed, staticObjectReference.DisplayString);
                            ErrorMessage = ErrorMessage +
                                           (string.IsNullOrEmpty(ErrorMessage) ? message : string.Format("\r\n{0}", message));

                            notFoundContent.RemoveAt(i);
                        }
                    }

                    int initialCnt = Content.Count();

                    // When anything was missing, the multi-select view's selection is reset to
                    // exactly the rows the service returned.
                    if (notFoundContent.Count != initialCnt)
                    {
                        var multiSelectCollection =
                            DataContext as MultiSelectCollectionView<JsonDataRow>;
                        if (multiSelectCollection != null)
                        {
                            multiSelectCollection.SelectedItems.Clear();
                            AddSelectedItems(multiSelectCollection, itemsResult.Result);
                        }

                    }

                    if (SelectedObjects.Count == 0 && initialCnt > 0)
                        IsContentObsolete = true;
                }
            }
        }

        /// <summary>
        /// Null rows in the service result are skipped.
        /// </summary>
        private void AddSelectedItems(MultiSelectCollectionView<JsonDataRow> multiSelectCollection,
            JsonDataRow[] list)
        {
            foreach (JsonDataRow item in list)
            {
                if (item == null)
                    continue;

                multiSelectCollection.SelectedItems.Add(item);
            }
        }
    }
}
