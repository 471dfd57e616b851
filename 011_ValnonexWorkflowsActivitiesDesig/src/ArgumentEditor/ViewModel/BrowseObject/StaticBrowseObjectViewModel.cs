/*
 * Backs a picker that browses objects of the first target schema object page by page, with an
 * optional text search, and keeps the user's choices as the editor's content. GetData fetches one
 * page from the data service and either appends it to the existing MultiSelectCollectionView or
 * builds a new one, re-marking rows whose IDs are in the selection cache. The view's add and
 * remove events keep that cache current, and changes to its selected items rebuild Content from
 * the cache. Filtering clears the view and page index before reloading, and validation re-queries
 * the chosen IDs to report those no longer found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Commands;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    public class StaticBrowseObjectViewModel : ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>
    {
        /// <summary>
        /// Zero-based page number; GetData multiplies it by _pageSize to get the row offset.
        /// </summary>
        private int _pageIndex;
        private bool _isNextPage;
        private int _pageSize = 50;
        /// <summary>
        /// Search pattern; {0} takes the escaped search text, so "abc" gives "[DisplayExpression]
        /// like '%abc%'".
        /// </summary>
        private string _whereClauseExpression = "[DisplayExpression] like '%{0}%'";
        private string _searchCriteria;
        private ICommand _filter;
        /// <summary>
        /// Selections kept across pages and searches; CreateContent copies it into Content, so it
        /// is the source of truth for what is chosen.
        /// </summary>
        private List<StaticObjectReference> _selectedObjectCache = new List<StaticObjectReference>();
        /// <summary>
        /// True only while ExecuteFilterCommand runs, so item add and remove events raised by
        /// resetting the view leave the cache untouched.
        /// </summary>
        private bool _isSearchFired;

        #region Constructor & Event Methods

        public StaticBrowseObjectViewModel(ArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> argumentContentRequest): base(argumentContentRequest)
        {
            ContentChanged += VariableBrowseObjectViewModel_ContentChanged;
        }


        /// <summary>
        /// Refreshes the SelectedObjects binding when the content is cleared, since SelectedObjects
        /// is a copy built from Content on each read.
        /// </summary>
        private void VariableBrowseObjectViewModel_ContentChanged(IList<ObjectReference> content)
        {
            if (content == null || !content.Any())
            {
                RaisePropertyChanged("SelectedObjects");
            }
        }
        #endregion

        protected override object LoadDataContext()
        {
            return GetData();
        }


        private object GetData()
        {
            // Only the first target entry is ever queried, so an empty list means there is nothing
            // to browse.
            if (EditorArguments.TargetCIs == null || EditorArguments.TargetCIs.Count == 0)
                return null;

            var variableWhereClause = string.Format(_whereClauseExpression, _searchCriteria);
            // An empty search uses Filter alone; otherwise both are joined, e.g. "abc" with Filter
            // "Status = 1" gives "(([DisplayExpression] like '%abc%') and (Status = 1))".
            var whereClause = string.IsNullOrEmpty(_searchCriteria) ? EditorArguments.Filter : string.IsNullOrEmpty(EditorArguments.Filter) ? variableWhereClause : $"(({variableWhereClause}) and ({EditorArguments.Filter}))";
            // Asks for one row more than a page: with page 2 of 50 it skips 100 and takes 51, and
            // a 51st row only signals that another page exists.
            var serviceResult = DataServiceClient.GetFragmentList(EditorArguments.TargetCIs[0].SchemaObjectName, whereClause, null, _pageIndex * _pageSize, _pageSize + 1, "DisplayExpression, ASC");
            if (!serviceResult.IsValid)
                return null;


            var data = serviceResult.Result;
            if (data.Length > _pageSize)
            {
                IsNextPage = true;
            }
            else
            {
                IsNextPage = false;
            }

            // With ascending order, an empty display text in the first row means such rows lead
            // the page; they are moved to the end and given a placeholder label.
            if (data.Length > 0 && string.IsNullOrEmpty(data[0].Row["DisplayExpression"].ToString()))
            {
                // OrderBy on a bool puts false before true, so named rows come first, sorted by
                // name; the extra look-ahead row is kept last so it is still dropped below.
                data = data.Take(_pageSize).OrderBy(row => string.IsNullOrEmpty(row.Row["DisplayExpression"].ToString())).ThenBy(row => row.Row["DisplayExpression"].ToString()).Concat(data.Skip(_pageSize)).ToArray();
                data.Where(row => string.IsNullOrEmpty(row.Row["DisplayExpression"].ToString())).ToList().ForEach(row => row.Row["DisplayExpression"] = string.Format("[Object, ID = {0}]", row.Row["ID"]));
            }


            var multiSelectCollection = (DataContext as MultiSelectCollectionView<JsonDataRow>);
            if (DataContext != null)
            {
                if (multiSelectCollection != null)
                {
                    var currentpage = 0;
                    foreach (var jsonDataRow in data)
                    {
                        // The counter reaches data.Length only on the last row, which is the
                        // look-ahead row when IsNextPage is set, so it is not shown.
                        if (IsNextPage && data.Length == ++currentpage)
                            continue;

                        multiSelectCollection.Add(jsonDataRow);
                        var selectedItem = _selectedObjectCache.FirstOrDefault(p => p.Id.ToString() == jsonDataRow.Row["ID"].ToString());
                        if (selectedItem != null)
                        {
                            // A row chosen on an earlier page or search may sit in SelectedItems
                            // as another instance; it is replaced by this page's row so the view
                            // marks it.
                            var itemToDelete = multiSelectCollection.SelectedItems.FirstOrDefault(p => p != null && (p.Row["ID"].ToString() == jsonDataRow.Row["ID"].ToString()));
                            if (itemToDelete != null)
                                multiSelectCollection.SelectedItems.Remove(itemToDelete);

                            multiSelectCollection.SelectedItems.Add(jsonDataRow);
                        }
                    }
                }
            }
            else
            {
                // No view yet, on first load or after a filter reset DataContext, so a new one is
                // built and selections are seeded from Content.
                multiSelectCollection = new MultiSelectCollectionView<JsonDataRow>(data);
                if (IsNextPage)
                    multiSelectCollection.RemoveAt(multiSelectCollection.Count - 1);

                if (Content != null && Content.Any())
                {
                    foreach (StaticObjectReference objectReference in Content)
                    {
                        // The lookup yields null when the referenced row is not on this page;
                        // other lookups over SelectedItems skip null entries.
                        multiSelectCollection.SelectedItems.Add(data.FirstOrDefault(p => p.Row["ID"].ToString() == objectReference.Id.ToString()));

                        var foundSelected = _selectedObjectCache.FirstOrDefault(p => p.Id == objectReference.Id);
                        if (foundSelected == null)
                        {
                            // In single mode the cache holds at most one reference, so it is
                            // emptied before adding.
                            if (SelectionMode == SelectionMode.Single)
                                _selectedObjectCache.Clear();

                            _selectedObjectCache.Add(objectReference);
                        }
                    }
                }

                // Subscribing after seeding means the seeding above raises none of these handlers.
                multiSelectCollection.SelectedItems.CollectionChanged += SelectedItemsCollectionChanged;
                multiSelectCollection.ItemAdded += MultiSelectCollection_ItemAdded;
                multiSelectCollection.ItemRemoved += MultiSelectCollection_ItemRemoved;
            }


            return multiSelectCollection;
        }


        private void MultiSelectCollection_ItemRemoved(object sender, object item)
        {
            if (!_isSearchFired)
            {
                var removedItem = item as JsonDataRow;
                if (removedItem != null)
                {
                    var inCache = _selectedObjectCache.FirstOrDefault(p => p.Id.ToString() == removedItem.Row["ID"].ToString());
                    if (inCache != null)
                    {
                        _selectedObjectCache.Remove(inCache);
                    }
                }
            }
        }


        /// <summary>
        /// Builds a StaticObjectReference from the row's ID and display text and the first target's
        /// descriptor; the ID must parse as a Guid or the constructor throws.
        /// </summary>
        private void MultiSelectCollection_ItemAdded(object sender, object item)
        {
            if (!_isSearchFired)
            {
                var addedItem = item as JsonDataRow;
                if (addedItem != null)
                {
                    var inCache = _selectedObjectCache.FirstOrDefault(p => p.Id.ToString() == addedItem.Row["ID"].ToString());
                    if (inCache == null)
                    {
                        var objectReference = new StaticObjectReference
                        {
                            ResultSchemaObject = new SchemaObjectDescriptor
                                (
                                EditorArguments.TargetCIs[0].ObjectId,
                                EditorArguments.TargetCIs[0].SchemaObjectType,
                                EditorArguments.TargetCIs[0].SchemaObjectName),
                            Id = new Guid(addedItem.Row["ID"].ToString()),
                            DisplayString = addedItem.Row["DisplayExpression"].ToString()
                        };
                        if (SelectionMode == SelectionMode.Single)
                            _selectedObjectCache.Clear();

                        _selectedObjectCache.Add(objectReference);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the page offset used by GetData, which then appends to the existing view
        /// instead of replacing it.
        /// </summary>
        public void LoadNextData()
        {
            _pageIndex++;
            LoadData();
        }


        /// <summary>
        /// Any change to the view's selection rebuilds Content from the cache and refreshes the
        /// selected list.
        /// </summary>
        private void SelectedItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CreateContent();
            RaisePropertyChanged("SelectedObjects");
        }


        /// <summary>
        /// IsContentObsolete records whether the content changed: it is set when Content is first
        /// created or when the cache count differs from Content's count; equal counts leave it
        /// false. Content keeps the cache's order.
        /// </summary>
        private void CreateContent()
        {
            IsContentObsolete = false;
            if (Content == null)
            {
                Content = new List<ObjectReference>();
                IsContentObsolete = true;
            }
            else
            {
                if (_selectedObjectCache.Count != Content.Count)
                    IsContentObsolete = true;

                Content.Clear();
            }

            foreach (StaticObjectReference staticObject in _selectedObjectCache)
            {
                Content.Add(staticObject);
            }

            RaisePropertyChanged("Content");
        }


        /// <summary>
        /// Each read builds a new copy of Content, so callers that read it repeatedly work on
        /// separate collections.
        /// </summary>
        public ObservableCollection<ObjectReference> SelectedObjects => Content != null ? new ObservableCollection<ObjectReference>(Content) : null;

        /// <summary>
        /// Multiple selection needs both the MultiSelect argument and an array result value;
        /// anything else is single.
        /// </summary>
        public SelectionMode SelectionMode => (EditorArguments.MultiSelect && IsResultValueArray) ? SelectionMode.Multiple : SelectionMode.Single;
        public Visibility IsSelectionBoxVisible => Visibility.Visible;

        /// <summary>
        /// The getter always returns null so a bound control shows nothing selected; setting a
        /// reference removes it from the cache first, then removes its row from SelectedItems,
        /// whose change handler then rebuilds Content without it.
        /// </summary>
        public StaticObjectReference UnSelectContent
        {
            get
            {
                return null;
            }

            set
            {
                var cacheItem = _selectedObjectCache.FirstOrDefault(p => value != null && p.Id == value.Id);
                if (cacheItem != null)
                {
                    _selectedObjectCache.Remove(cacheItem);
                }

                var multiSelectCollection = DataContext as MultiSelectCollectionView<JsonDataRow>;
                if (multiSelectCollection != null && value != null)
                    multiSelectCollection.SelectedItems.Remove(multiSelectCollection.SelectedItems.FirstOrDefault(p => p != null && p.Row["ID"].ToString() == value.Id.ToString()));
            }
        }


        public StaticObjectReference SelectedVariableItem { get; set; }

        public ICommand Filter
        {
            get
            {
                if (_filter == null)
                {
                    _filter = new DelegateCommand(ExecuteFilterCommand, CanExecuteFilterCommand);
                }
                return _filter;
            }
        }


        public bool IsNextPage { get => _isNextPage; set => _isNextPage = value; }

        /// <summary>
        /// Escapes the search text for the like clause: quotes are doubled and * and ? become % and
        /// _, so "O'Br*" gives "like '%O''Br%%'".
        /// </summary>
        public void ExecuteFilterCommand(object parameter)
        {
            try
            {
                _isSearchFired = true;

                _searchCriteria = parameter as string;
                if (!string.IsNullOrEmpty(_searchCriteria))
                {
                    _searchCriteria = _searchCriteria.Replace("'", "''");
                    _searchCriteria = _searchCriteria.Replace('*', '%');
                    _searchCriteria = _searchCriteria.Replace('?', '_');
                }
                // Clearing DataContext makes GetData build a fresh view from page 0 rather than
                // append to the old one.
                DataContext = null;
                _pageIndex = 0;
                _isNextPage = false;
                LoadData();
            }
            finally
            {
                // Runs even if loading throws, so later add and remove events update the cache
                // again.
                _isSearchFired = false;
            }
        }

        private bool CanExecuteFilterCommand(object parameter)
        {
            return true;
        }


        public bool AllowMultiSelection => true;

        /// <summary>
        /// A mandatory editor whose content changed may always save, whatever the base check says.
        /// </summary>
        protected override bool OnSaveCanExecute(object obj)
        {
            if (EditorArguments.IsMandatory && IsContentObsolete)
                return true;

            return base.OnSaveCanExecute(obj);
        }

        /// <summary>
        /// CheckContent runs first so any ErrorMessage it sets is in place when the visitor accepts
        /// this view model.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            CheckContent();
            errorMessageVisitor.Accept(this);
            base.OnValidate(errorMessageVisitor);
        }


        /// <summary>
        /// Checks that every chosen ID still exists by querying them all at once, e.g. "ID in
        /// ('g1','g2')" after the trailing comma is removed.
        /// </summary>
        private void CheckContent()
        {
            if (SelectedObjects != null && SelectedObjects.Count > 0)
            {
                var builder = new StringBuilder("ID in (");
                foreach (StaticObjectReference reference in SelectedObjects)
                {
                    builder.AppendFormat("'{0}',", reference.Id);
                }
                builder.Remove(builder.Length - 1, 1);
                builder.Append(")");

                var serviceResult = DataServiceClient.GetFragmentList(EditorArguments.TargetCIs[0].SchemaObjectName, builder.ToString(), null, 0, 9999, "DisplayExpression,ASC");

                if (!serviceResult.IsValid)
                {
                    ErrorMessage = serviceResult.ErrorMessage;
                    return;
                }

                // Equal counts mean every ID was found; otherwise each missing reference adds one
                // line to ErrorMessage, separated by CRLF.
                if (serviceResult.Result != null && serviceResult.Result.Length != SelectedObjects.Count)
                {
                    var contentList = new List<ObjectReference>(Content);
                    var countBefore = contentList.Count;

                    // Walks backwards so RemoveAt does not shift entries still to be checked.
                    for (int index = (contentList.Count - 1); index > -1; index--)
                    {
                        var reference = contentList[index] as StaticObjectReference;
                        if (reference != null)
                        {
                            var foundDataRow = serviceResult.Result.FirstOrDefault(p => p.Row["ID"].ToString() == reference.Id.ToString());
                            if (foundDataRow == null)
                            {
                                var errorMessage = string.Format(Resources.ItemIsNotUsed, reference.DisplayString);
                                ErrorMessage = ErrorMessage + (string.IsNullOrEmpty(ErrorMessage) ? errorMessage : string.Format("\r\n{0}", errorMessage));
                                contentList.RemoveAt(index);
                            }
                        }
                    }

                    var countAfter = Content.Count;
                    // Content itself is not changed here; only the local copy shrinks, so a
                    // difference means at least one ID was missing and SelectedItems is reset to
                    // the rows returned, raising the selection handler.
                    if (contentList.Count != countAfter)
                    {
                        var multiSelectCollection = DataContext as MultiSelectCollectionView<JsonDataRow>;
                        if (multiSelectCollection != null)
                        {
                            multiSelectCollection.SelectedItems.Clear();
                            AddSelectedItems(multiSelectCollection, serviceResult.Result);
                        }
                    }

                    // Losing every previously chosen object counts as a content change.
                    if ((SelectedObjects.Count == 0) && (countBefore > 0))
                        IsContentObsolete = true;
                }
            }
        }


        private void AddSelectedItems(MultiSelectCollectionView<JsonDataRow> multiSelectCollection, JsonDataRow[] list)
        {
            foreach (var jsonDataRow in list)
            {
                if (jsonDataRow != null)
                {
                    multiSelectCollection.SelectedItems.Add(jsonDataRow);
                }
            }
        }

        /// <summary>
        /// Saves on item selection only when multi-selection is not allowed; otherwise choices wait
        /// for an explicit save.
        /// </summary>
        protected override void SelectItemCommandExecute(object obj)
        {
            if (!AllowMultiSelection)
            {
                SaveCommand.Execute(this);
            }
        }


        /// <summary>
        /// Resets the view's selection and the cache only when the content changed and is now
        /// empty; the selected list is refreshed in every case.
        /// </summary>
        protected override void ClearSelectedObjectsCollection()
        {
            var multiSelectCollection = (DataContext as MultiSelectCollectionView<JsonDataRow>);
            if (multiSelectCollection != null && IsContentObsolete && (Content == null || !Content.Any()))
            {
                multiSelectCollection.SelectedItems.Clear();
                _selectedObjectCache.Clear();
                Content = null;
            }

            RaisePropertyChanged("SelectedObjects");
        }
    }
}
