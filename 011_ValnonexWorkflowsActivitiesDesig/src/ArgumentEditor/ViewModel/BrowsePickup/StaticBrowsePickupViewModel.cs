/*
 * Lets the user pick one or more values from a fixed list returned by PickupClient.
 * LoadDataContext wraps those values in a MultiSelectCollectionView, selects items that match
 * existing content, and then subscribes to selection changes. Each selection change rebuilds
 * Content as StaticPickupReference entries taken from the selected rows. Validation drops content
 * values the list no longer offers and reports them. Search filters the view by a wildcard match
 * on upper-cased item names, and UnSelectContent lets the view remove a selection by value.
 * Multiple selection needs both the editor's MultiSelect flag and an array result type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup
{
    public class StaticBrowsePickupViewModel : ArgumentContentViewModel<PickupEditorArgumentsAttribute, PickupReference>, ISearchItemsContainer
    {
        /// <summary>
        /// Setting a non-null item clears the obsolete flag; null leaves the flag as it is.
        /// </summary>
        private PickupItemModel _selectedPickupItem;

        public StaticBrowsePickupViewModel(ArgumentContentRequest<PickupEditorArgumentsAttribute, PickupReference> argumentContentRequest)
            : base(argumentContentRequest)
        {
        }

        public SelectionMode SelectionMode
        {
            get
            {
                return EditorArguments.MultiSelect && IsResultValueArray ? SelectionMode.Multiple : SelectionMode.Single;
            }
        }

        public Visibility IsSelectionBoxVisible
        {
            get
            {
                return EditorArguments.MultiSelect && IsResultValueArray ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool AllowMultiSelection
        {
            get
            {
                return EditorArguments.MultiSelect && IsResultValueArray;
            }
        }

        /// <summary>
        /// Picking an item saves at once through SaveCommand.
        /// </summary>
        protected override void SelectItemCommandExecute(object obj)
        {
            SaveCommand.Execute(this);
        }

        protected override object LoadDataContext()
        {
            // Values are fetched again on every load; a null result gives a null data context.
            var pickupClient = new PickupClient(EditorArguments);
            var argumentValues = pickupClient.GetValues();
            if (argumentValues == null)
            {
                return null;
            }
            IEnumerable<PickupItemModel> models = argumentValues.Select(r =>
                new PickupItemModel
                {
                    Name = string.Format("{0} ({1})", r.DisplayString, r.Value),
                    Value = r.Value,
                });
            var multiSelectCollection = new MultiSelectCollectionView<PickupItemModel>(models.ToList());

            if (Content != null && Content.Any())
            {
                // Items are selected before the handler is attached, so restoring existing content
                // does not trigger CreateContent and rewrite Content.
                AddSelectedItems(multiSelectCollection, Content);
            }

            multiSelectCollection.SelectedItems.CollectionChanged += SelectedItemsCollectionChanged;

            return multiSelectCollection;
        }

        private void AddSelectedItems(MultiSelectCollectionView<PickupItemModel> multiSelectCollection, IEnumerable<PickupReference> list)
        {
            // Each element is cast to StaticPickupReference, so another reference type throws
            // instead of being skipped; null entries are skipped.
            foreach (StaticPickupReference objectReference in list)
            {
                if (objectReference == null)
                {
                    continue;
                }
                object pickupReferenceValue = objectReference.Value;
                // When the value type is int, a stored string such as "42" becomes 42, so Equals
                // matches the item's int value. Unparseable strings stay strings and match
                // nothing.
                if (EditorArguments.ValueType == typeof(int) && objectReference.Value is string)
                {
                    int valueInt;
                    if (int.TryParse((string)objectReference.Value, out valueInt))
                    {
                        pickupReferenceValue = valueInt;
                    }
                }
                // If no item matches, FirstOrDefault yields null and null is added to the
                // selection. CreateContent later skips null rows.
                multiSelectCollection.SelectedItems.Add(
                    multiSelectCollection.FirstOrDefault(p => Equals(p.Value, pickupReferenceValue)));
            }
        }

        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the SelectedItems collection, and every add or remove rebuilds the
            // whole content list from it.
            var selectedRows = (ObservableCollection<PickupItemModel>)sender;
            CreateContent(selectedRows);
            RaisePropertyChanged("SelectedObjects");
        }

        private void CreateContent(ObservableCollection<PickupItemModel> selectedRows)
        {
            if (Content == null)
            {
                Content = new List<PickupReference>();
            }
            else
            {
                Content.Clear();
            }

            // An empty selection marks the content obsolete while Content is left as an empty
            // list.
            IsContentObsolete = selectedRows.Count <= 0;
            foreach (var selectedRow in selectedRows)
            {
                if (selectedRow != null)
                {
                    AssignNewContent(selectedRow);
                }
            }
            RaisePropertyChanged("Content");
        }

        private void AssignNewContent(PickupItemModel selectedRow)
        {
            var content = new StaticPickupReference
            {
                DisplayString = selectedRow.Name,
                Value = selectedRow.Value,
            };
            Content.Add(content);
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            // The check runs only after the data context has loaded as a selection collection and
            // content exists.
            var models = DataContext as MultiSelectCollectionView<PickupItemModel>;
            if (models != null && Content != null)
            {
                var contentCopy = new List<PickupReference>(Content);

                var pickupItems = models;

                var count = contentCopy.Count;
                // Walking backwards lets RemoveAt drop entries without shifting the indices still
                // to visit. Values are compared with Equals directly, without the int parsing in
                // AddSelectedItems.
                for (var index = count - 1; index > -1; index--)
                {
                    var objectReference = contentCopy[index] as StaticPickupReference;
                    if (objectReference == null)
                        continue;
                    var pickupItem = pickupItems.FirstOrDefault(it => Equals(it.Value, objectReference.Value));
                    if (pickupItem == null)
                    {
                        var formattedErrorMessage = string.Format(Resources.ItemIsNotUsed, objectReference.DisplayString);
                        // Each missing item's message is appended to any existing error text, with
                        // CRLF separating entries.
                        ErrorMessage = ErrorMessage + (string.IsNullOrEmpty(ErrorMessage) ? formattedErrorMessage : string.Format("\r\n{0}", formattedErrorMessage));
                        contentCopy.RemoveAt(index);
                    }
                }
                // Content is replaced, and marked obsolete, only when at least one entry was
                // dropped.
                if (contentCopy.Count != Content.Count())
                {
                    IsContentObsolete = true;
                    Content = contentCopy;
                }
            }
        }

        public PickupItemModel SelectedPickupItem
        {
            get { return _selectedPickupItem; }
            set
            {
                _selectedPickupItem = value;
                if (_selectedPickupItem != null)
                    IsContentObsolete = false;
                RaisePropertyChanged("SelectedPickupItem");
                RaisePropertyChanged("DataContext");
            }
        }

        /// <summary>
        /// Acts as a write-only binding target; the getter always returns null. The setter removes
        /// the first selected item with an equal value, which rebuilds Content through the change
        /// handler.
        /// </summary>
        public StaticPickupReference UnSelectContent
        {
            get
            {
                return null;
            }
            set
            {
                var multiSelectCollection = DataContext as MultiSelectCollectionView<PickupItemModel>;
                if (multiSelectCollection != null && value != null)
                    multiSelectCollection.SelectedItems.Remove(multiSelectCollection.SelectedItems.FirstOrDefault(p => Equals(p.Value, value.Value)));
            }
        }

        protected override void ClearSelectedObjectsCollection()
        {
            SelectedPickupItem = null;
            Content = null;
            IsContentObsolete = true;
        }

        public ObservableCollection<PickupReference> SelectedObjects
        {
            get
            {
                // Returns a new snapshot collection on each read; changing it does not change
                // Content.
                return Content != null ? new ObservableCollection<PickupReference>(Content) : null;
            }
        }

        public void Search(string keyword)
        {
            // A null keyword is treated as empty, giving the pattern "*".
            if (keyword == null)
            {
                keyword = string.Empty;
            }

            // Upper-casing both keyword and item names makes matching case-insensitive.
            keyword = keyword.ToUpper();

            ICollectionView itemCollectionView = CollectionViewSource.GetDefaultView(DataContext);
            if (itemCollectionView == null)
            {
                return;
            }
            itemCollectionView.Filter = obj =>
            {
                var item = obj as PickupItemModel;
                if (item != null)
                {
                    // Both patterns append a trailing wildcard to the keyword, so the keyword is
                    // matched at the start of the name. The second matcher is given '_' and '%' as
                    // its wildcard characters. A new builder is created for each item on every
                    // filter call.
                    var matcher =
                        new StringMatcherBuilder(new WildcardMatcher(keyword + "*"), new WildcardMatcher(keyword + "%", '_', '%'));
                    return matcher.IsMatch(item.Name.ToUpper());
                }
                return false;
            };
            // Refresh is needed so the new filter is applied to the current view.
            itemCollectionView.Refresh();
        }
    }
}
