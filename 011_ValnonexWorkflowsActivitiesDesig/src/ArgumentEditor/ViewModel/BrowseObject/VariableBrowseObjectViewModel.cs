/*
 * Lets the user pick workflow variables, or typed expressions, that hold Guid IDs, and saves the
 * picks as InputVariableObjectReference entries in Content. LoadDataContext loads the in-scope
 * variables, moves the saved ones to the front, wraps them in a MultiSelectCollectionView,
 * preselects the saved ones and then hooks the view's events. _selectedObjectCache holds the
 * current picks in order. The view's add and remove events keep that cache in step, except while a
 * search runs. Every selection change rebuilds Content from the cache. OnValidate reports
 * references to variables that are no longer in scope and drops them from the selection.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System;
using System.Activities.Presentation.Model;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.WPF.Controls.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching;
using System.Windows.Markup;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    public class VariableBrowseObjectViewModel : ArgumentContentViewModel<RelatedObjectEditorArgumentsAttribute, ObjectReference>,
        ISearchItemsContainer
    {
        /// <summary>
        /// Backs the collection view; MoveSelectedItems reorders it in place before it is wrapped.
        /// </summary>
        private readonly ObservableCollection<VariableItem> _variables = new ObservableCollection<VariableItem>();
        private readonly DelegateCommand _addExpressionCommand;
        private object _expression;
        private String _searchCriteria;
        private ICommand _filter;
        /// <summary>
        /// True only while ExecuteFilterCommand runs, so selection events raised by the refresh and
        /// the reselection leave the cache alone.
        /// </summary>
        private bool _isSearchFired;
        /// <summary>
        /// Holds VariableItem and ExpressionItem entries in the order they were picked;
        /// CreateContent turns them into Content in that order.
        /// </summary>
        private readonly List<object> _selectedObjectCache = new List<object>();

        public VariableBrowseObjectViewModel(ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference> modelItemArgumentContentRequest)
            : base(modelItemArgumentContentRequest)
        {
            _addExpressionCommand = new DelegateCommand(AddExpressionCommandExecuted, AddExpressionCommandCanExecute);
        }

        public ICommand AddExpressionCommand
        {
            get { return _addExpressionCommand; }
        }

        public ModelItem ActivityModelItem
        {
            get { return ((ModelItemArgumentContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>) ContentRequest).ActivityModelItem; }
        }

        protected override object LoadDataContext()
        {
            // Must run first, because MoveSelectedItems and AddSelectedItems look names up in
            // Variables.
            LoadVariables(Variables);
            // Brings the already chosen variables to the front of the list, so the chosen ones
            // head the list in their saved order.
            MoveSelectedItems();
            MultiSelectCollectionView<VariableItem> collection_view = new MultiSelectCollectionView<VariableItem>(Variables);


            if (Content != null && Content.Any()) {
                // The view's handlers are attached only after this, so preselecting the saved
                // entries does not rebuild Content during load.
                AddSelectedItems(collection_view, Content);
            }
            
            collection_view.SelectedItems.CollectionChanged += SelectedItemsCollectionChanged;
            collection_view.ItemAdded += MultiSelectCollection_ItemAdded;
            collection_view.ItemRemoved += MultiSelectCollection_ItemRemoved;
            return collection_view;
        }

        private void MoveSelectedItems()
        {
            if (Content != null)
            {
                // Each found variable goes to the next front position; a reference to a missing
                // variable, or a repeated one already moved, is skipped without moving anything.
                int target = 0;
                // Example: Variables [a, b, c, d] and Content [c, a, x]. c moves to 0, giving [c,
                // a, b, d], and target becomes 1. a is already at 1, so Move(1, 1) changes nothing
                // and target becomes 2. x is not found. Entries that are not
                // InputVariableObjectReference are ignored.
                for (int i = 0; i < Content.Count; i += 1) {
                    if (Content[i] is InputVariableObjectReference reference) {
                        var variable = Variables.FirstOrDefault(x => x.Name == reference.Expression);
                        if (variable != null && Variables.IndexOf(variable) >= target) {
                            Variables.Move(Variables.IndexOf(variable), target++);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Drops only the first cached VariableItem with the same name; ExpressionItem entries are
        /// never touched here.
        /// </summary>
        private void MultiSelectCollection_ItemRemoved(object sender, object item)
        {
            if (!_isSearchFired) {
                var addedItem = item as VariableItem;
                if (addedItem != null) {
                    var itemFromHistory = _selectedObjectCache.Where(p => p is VariableItem && ((VariableItem) p).Name == addedItem.Name).Cast<VariableItem>().FirstOrDefault();
                    bool isExist = itemFromHistory != null;
                    if (isExist) {
                        _selectedObjectCache.Remove(itemFromHistory);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a variable once by name. In single-selection mode the cache is emptied first, so it
        /// holds at most the latest pick.
        /// </summary>
        private void MultiSelectCollection_ItemAdded(object sender, object item)
        {
            if (!_isSearchFired) {
                var addedItem = item as VariableItem;
                if (addedItem != null) {
                    var isFound = _selectedObjectCache.Any(p => p is VariableItem && ((VariableItem) p).Name == addedItem.Name);
                    if (!isFound) {
                        if(SelectionMode == SelectionMode.Single)
                            _selectedObjectCache.Clear();
                        _selectedObjectCache.Add(addedItem);
                    }
                }
            }
        }

        protected virtual void LoadVariables(ObservableCollection<VariableItem> variables)
        {
            // Passes Guid as the accepted type, and IEnumerable<Guid> as well when the editor
            // allows multi-select.
            if(!EditorArguments.MultiSelect)
                ObjectAttributeBrowseObjectViewModel.LoadVariables(ActivityModelItem, variables, System.Activities.ArgumentDirection.In, typeof(Guid));
            else
                ObjectAttributeBrowseObjectViewModel.LoadVariables(ActivityModelItem, variables, System.Activities.ArgumentDirection.In, typeof(Guid), typeof(IEnumerable<Guid>));
        }

        /// <summary>
        /// Any change to the view's selection rebuilds Content, then tells bindings that
        /// SelectedObjects, a fresh copy of Content, has changed.
        /// </summary>
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateContent();
            RaisePropertyChanged("SelectedObjects");
        }

        /// <summary>
        /// Content is cleared and refilled in place rather than replaced, unless it was null. It is
        /// flagged obsolete when it was null or its count differed from the cache's. For example, 2
        /// saved entries against 3 cached picks sets IsContentObsolete.
        /// </summary>
        private void CreateContent()
        {
            IsContentObsolete = false;
            if (Content == null) {
                Content = new List<ObjectReference>();
                IsContentObsolete = true;
            }
            else {
                if(_selectedObjectCache.Count != Content.Count)
                    IsContentObsolete = true;
                Content.Clear();
            }
            // Null cache entries are skipped. Anything that is not a VariableItem is treated as an
            // ExpressionItem.
            foreach (var selectedRow in _selectedObjectCache.Where(a => a != null)) {
                VariableItem item = selectedRow as VariableItem;
                if (item != null) {
                    AssignVariableContent(item);
                }
                else {
                    AssignExpressionContent(selectedRow as ExpressionItem);
                }
            }        
            RaisePropertyChanged("Content");
        }

        #region Properties

        /// <summary>
        /// Builds the prompt from TargetCIs split by schema type. It returns null when TargetCIs is
        /// null or empty, and also for count mixes no branch handles, such as one data definition
        /// with two configuration items.
        /// </summary>
        public string Description
        {
            get
            {
                if (EditorArguments.TargetCIs != null && EditorArguments.TargetCIs.Count > 0) {
                    // With multi-select on, "ID" becomes "ID(-s)" in the texts that use this
                    // argument.
                    var baseCIText = EditorArguments.MultiSelect ? "(-s)" : string.Empty;
                    var configurationItems = EditorArguments.TargetCIs
                        .Where(i => i.SchemaObjectType == SchemaObjectType.ConfigurationItem).Select(i => i.SchemaObjectName).ToArray();
                    var dataDefinitions = EditorArguments.TargetCIs
                        .Where(i => i.SchemaObjectType == SchemaObjectType.DataDefinition).Select(i => i.SchemaObjectName).ToArray();

                    if (dataDefinitions.Length == 1 && configurationItems.Length == 0) {
                        return String.Format("Select a variable which keeps ID{1} of the {0} Data Definition", GetTargetNameTitle(dataDefinitions[0]), baseCIText);
                    }
                    
                    if(dataDefinitions.Length == 0 && configurationItems.Length == 1) {
                        return String.Format("Select a variable which keeps ID{1} of the {0} Configuration Item", GetTargetNameTitle(configurationItems[0]), baseCIText);
                    }

                    var dataDefsString = String.Join(", ", dataDefinitions);
                    if(dataDefinitions.Length > 1 && configurationItems.Length == 0) {
                        // Up to seven names are listed. Eight or more yield a generic sentence
                        // without names.
                        if (dataDefinitions.Length < 8) {
                            return String.Format("Select a variable which keeps ID{1} of one of the following Data Defintions: {0}", dataDefsString, baseCIText);
                        }
                        else {
                            return String.Format("Select a variable which keeps IDs of Data Defintion");
                        }   
                    }
                    var configItemsString = String.Join(", ", configurationItems);
                    if (dataDefinitions.Length == 0 && configurationItems.Length > 1) {
                        if (configurationItems.Length < 8) {
                            return String.Format("Select a variable which keeps ID{1} of one of the following Configuration Items: {0}", configItemsString, baseCIText);
                        }
                        else {
                            return String.Format("Select a variable which keeps IDs of a Configuration Item");
                        }   
                    }

                    if(dataDefinitions.Length > 1 && configurationItems.Length > 1) {
                        return String.Format("Select a variable which keeps ID{2} of one of the following Configuration Items ({0}) or Data Defintions({1})",
                              configItemsString, dataDefsString, baseCIText);
                    }

                    if (dataDefinitions.Length == 1 && configurationItems.Length == 1) {
                        return String.Format("Select a variable which keeps ID{2} of one of the {0} Configuration Item or {1} Data Defintion",
                            GetTargetNameTitle(configurationItems[0]), GetTargetNameTitle(dataDefinitions[0]), baseCIText);
                    }
                }
                return null;
            }
        }

        public ObservableCollection<ObjectReference> SelectedObjects
        {
            get { 
                // Returns a new collection on each read, so edits to it do not reach Content.
                return Content != null ? new ObservableCollection<ObjectReference>(Content) : null;
            }
        }

        private string GetTargetNameTitle(string name)
        {
            // An empty name reads as "any"; otherwise it is quoted, e.g. 'Server'.
            if (string.IsNullOrEmpty(name)) {
                return "any";
            }
            return String.Format("'{0}'", name);
        }

        private void AssignVariableContent(VariableItem selectedRow)
        {
            // IsMultiple is true when the variable's value type matches IEnumerable<Guid>.
            // ResultSchemaObject copies the BaseCI descriptor, or stays null when there is no
            // BaseCI.
            var variable = new InputVariableObjectReference
            {
                ResultSchemaObject = EditorArguments.BaseCI != null? new SchemaObjectDescriptor(EditorArguments.BaseCI.ObjectId, 
                EditorArguments.BaseCI.SchemaObjectType, EditorArguments.BaseCI.SchemaObjectName) : null,
                IsMultiple = WorkflowVariableManager.TypeMatches(typeof(IEnumerable<Guid>), selectedRow.ReferenceItem.GetValueType()),
                Expression = selectedRow.Name,
            };
            Content.Add(variable);
        }

        private void AssignExpressionContent(ExpressionItem selectedRow)
        {
            // IsMultiple compares IEnumerable<Guid> with Guid, so it does not depend on the
            // expression text. IsExpression lets AddSelectedItems restore this entry as an
            // ExpressionItem on reload.
            var variable = new InputVariableObjectReference
            {
                ResultSchemaObject = EditorArguments.BaseCI != null? new SchemaObjectDescriptor(EditorArguments.BaseCI.ObjectId, 
                    EditorArguments.BaseCI.SchemaObjectType, EditorArguments.BaseCI.SchemaObjectName) : null,
                IsMultiple = WorkflowVariableManager.TypeMatches(typeof(IEnumerable<Guid>), typeof(Guid)),
                Expression = selectedRow.Expression,
                IsExpression = true
            };
            Content.Add(variable);
        }

        public SelectionMode SelectionMode
        {
            get {
                // Extended only when the editor allows multi-select and the result value is an
                // array.
                return EditorArguments.MultiSelect && IsResultValueArray ? SelectionMode.Extended : SelectionMode.Single;
            }
        }

        public Visibility IsSelectionBoxVisible {
            get {
                return EditorArguments.MultiSelect && IsResultValueArray ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public VariableItem SelectedVariableItem { get; set; }

        public object Expression
        {
            get { return _expression; }
            set
            {
                // A reference comparison skips the notification when the same object is set again.
                if (_expression == value)
                    return;
                _expression = value;
                RaisePropertyChanged("Expression");
            }
        }

        public Type VariableValueType
        {
            get { return typeof(Guid); }
        }

        #endregion

        private void AddExpressionCommandExecuted(object arg)
        {
            if (Expression == null) 
                return;
            // Expression is cast to System.Activities.Argument, and its inner expression is turned
            // into text by the serializer registered for that expression's type.
            var serializer = ValueSerializer.GetSerializerFor(((System.Activities.Argument) Expression).Expression.GetType());
            var expr = serializer.ConvertToString(((System.Activities.Argument) Expression).Expression, null);
            expr = expr.Trim();
            // Strips one pair of surrounding brackets, e.g. "[order.Id]" becomes "order.Id".
            if (expr.StartsWith("[") && expr.EndsWith("]"))
                expr = expr.Substring(1, expr.Length - 2);
            _selectedObjectCache.Add(new ExpressionItem { Expression =  expr});
            Expression = null;
            // The handler is called directly because adding to the cache raises no view event.
            SelectedItemsCollectionChanged(null, null);
        }


        private bool AddExpressionCommandCanExecute(object arg)
        {
            // When only one pick is allowed, adding an expression is disabled once anything is
            // selected.
            if (!AllowMultiSelection && SelectedObjects != null && SelectedObjects.Count > 0)
                return false;
            return true;
        }

        /// <summary>
        /// The getter always returns null, so this behaves as a write-only action. Setting a
        /// reference removes the first cached pick whose name or expression equals its Expression.
        /// </summary>
        public InputVariableObjectReference UnSelectContent {
            get { return null; }
            set
            {
                if (value == null)
                    return;
                foreach (var item in _selectedObjectCache.ToArray())
                {
                    var selectedRow = item as VariableItem;
                    if (selectedRow != null)
                    {
                        if (selectedRow.Name == value.Expression)
                        {
                            _selectedObjectCache.Remove(item);
                            break;
                        }
                    }
                    else
                    {
                        var selectedExpression = item as ExpressionItem;
                        if (selectedExpression != null)
                        {
                            if (selectedExpression.Expression == value.Expression)
                            {
                                _selectedObjectCache.Remove(item);
                                break;
                            }
                        }
                    }
                }
                var multiSelectCollection = DataContext as MultiSelectCollectionView<VariableItem>;
                if (multiSelectCollection != null)
                {
                    // Deselecting the matching view item fires the selection handler, which
                    // rebuilds Content. When no view item matches, as with expression picks, the
                    // handler is called directly so that Content still drops the entry.
                    var removedItem = multiSelectCollection.SelectedItems.FirstOrDefault(p => p.Name == value.Expression);
                    if (removedItem != null)
                        multiSelectCollection.SelectedItems.Remove(removedItem);
                    else
                        SelectedItemsCollectionChanged(null, null);
                }
            }
        }

        public ICommand Filter
        {
            get
            {
                if (_filter == null) {
                    // Created once on first read and reused afterwards.
                    _filter = new DelegateCommand(ExecuteFilterCommand, CanExecuteFilterCommand);
                }

                return _filter;
            }
        }

        public void ExecuteFilterCommand(object parameter)
        {
            try {
                _isSearchFired = true;
                _searchCriteria = parameter as String;
                if (_searchCriteria == null)
                    _searchCriteria = string.Empty;
                // Both the criteria and each row name are upper-cased, so matching ignores case. A
                // null parameter becomes an empty criteria.
                _searchCriteria = _searchCriteria.ToUpper();

                var cvSource = CollectionViewSource.GetDefaultView(DataContext);
                cvSource.Filter = obj =>
                {
                    var row = obj as VariableItem;
                    if (row != null)
                    {
                        // Tests the name against two wildcard matchers built from the criteria:
                        // one with '*' appended, and one set up with '_' and '%' and with '%'
                        // appended. Rows that are not VariableItem are hidden.
                        StringMatcherBuilder builder = new StringMatcherBuilder(new WildcardMatcher(_searchCriteria + "*"), new WildcardMatcher(_searchCriteria + "%", '_', '%'));
                        return builder.IsMatch(row.Name.ToUpper());
                    }
                    else
                        return false;
                };
                cvSource.Refresh();
                // Refreshing can change the view's selection, so it is rebuilt from Content while
                // _isSearchFired still shields the cache.
                ReassignSelectedItems();
            }
            finally {
                _isSearchFired = false;
            }
        }

        private void ReassignSelectedItems()
        {
            var multiSelectCollection = DataContext as MultiSelectCollectionView<VariableItem>;
            if (multiSelectCollection != null) {
                // The selection is emptied even when Content is null. Only names found in
                // Variables are reselected, so expression picks stay in the cache alone.
                multiSelectCollection.SelectedItems.Clear();
                if (Content == null)
                    return;
                foreach (InputVariableObjectReference variable in Content) {
                    if (variable != null) {
                        var item = Variables.FirstOrDefault(p => p.Name == variable.Expression);
                        if (item != null) {
                            multiSelectCollection.SelectedItems.Add(Variables.FirstOrDefault(p => p.Name == variable.Expression));
                        }
                    }
                }
            }
        }

        private bool CanExecuteFilterCommand(object parameter)
        {
            return true;
        }

        public bool AllowMultiSelection
        {
            get
            {
                return EditorArguments.MultiSelect && IsResultValueArray;
            }
        }

        private class ExpressionItem
        {
            public String Expression { get; set; }
            /// <summary>
            /// Name mirrors Expression, so expression picks can be matched by the same name
            /// comparisons as variables.
            /// </summary>
            public String Name { get { return Expression; } }
        }

        protected ObservableCollection<VariableItem> Variables
        {
            get { return _variables; }
        }

        protected override bool OnSaveCanExecute(object obj)
        {
            // A mandatory editor whose content is flagged obsolete can always save, whatever the
            // base rule says.
            if (EditorArguments.IsMandatory && IsContentObsolete)
                return true;
            return base.OnSaveCanExecute(obj); 
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try {
                if (Content != null && Content.Any()) {
                    List<ObjectReference> tempContent = new List<ObjectReference>(Content);
                    ObservableCollection<VariableItem> temp = new ObservableCollection<VariableItem>();
                    // Reloads the in-scope variables into a separate list, so the displayed list
                    // is not disturbed.
                    LoadVariables(temp);
                    int counter = tempContent.Count;
                    // Walks backwards so that RemoveAt(i) never shifts an index not yet visited.
                    // Messages therefore come out in reverse order: for [a, gone1, gone2], the
                    // gone2 message comes first, then "\r\n" and the gone1 message.
                    for (int i = counter - 1; i > -1; i--) {
                        if (tempContent[i] is InputVariableObjectReference reference) {
                            if (!temp.Contains(new VariableItem {Name = reference.Expression})) {
                                string errorMessage = string.Format(Properties.Resources.VariableIsInvalide,
                                    reference.Expression);

                                ErrorMessage += string.IsNullOrEmpty(ErrorMessage)
                                    ? errorMessage
                                    : string.Format("\r\n{0}", errorMessage);
                                tempContent.RemoveAt(i);
                            }
                        }
                    }

                    var contentChanged = Content.Count;
                    // Only the view's selection is reset to the surviving references here; the
                    // Content list itself is not edited in this method.
                    if (tempContent.Count != contentChanged) {
                        var multiSelectCollection =
                            DataContext as MultiSelectCollectionView<VariableItem>;
                        if (multiSelectCollection != null) {
                            multiSelectCollection.SelectedItems.Clear();
                            AddSelectedItems(multiSelectCollection, tempContent);
                        }
                    }

                    // SelectedObjects reads Content as it stands after the reselection above. If
                    // nothing remains though there were entries before, the content is flagged
                    // obsolete.
                    if (SelectedObjects.Count == 0 && contentChanged > 0)
                        IsContentObsolete = true;
                }
            }

            finally {
                // Runs even if validation throws, so whatever ErrorMessage holds is offered to the
                // visitor, which ignores empty and repeated messages.
                errorMessageVisitor.Accept(this); 
            }
        }

        private void AddSelectedItems(MultiSelectCollectionView<VariableItem> multiSelectCollection, IEnumerable<ObjectReference> list)
        {
            // A reference to a known variable is selected in the view and cached by name. An
            // unknown one is kept only when it is an expression, as an ExpressionItem. Any other
            // reference is dropped. In single-selection mode the cache is emptied before each add,
            // so only the last entry survives.
            foreach (InputVariableObjectReference variable in list)
            {
                if (variable != null)
                {
                    var item = Variables.FirstOrDefault(p => p.Name == variable.Expression);
                    if (item != null)
                    {
                        multiSelectCollection.SelectedItems.Add(item);
                        if(SelectionMode == SelectionMode.Single)
                            _selectedObjectCache.Clear();
                        if (!_selectedObjectCache.Any(p => p is VariableItem && ((VariableItem) p).Name == item.Name))
                            _selectedObjectCache.Add(item);
                    }
                    else if (variable.IsExpression)
                    {
                        if(SelectionMode == SelectionMode.Single)
                            _selectedObjectCache.Clear();
                        if (!_selectedObjectCache.Any(p => p is ExpressionItem && ((ExpressionItem) p).Expression == variable.Expression))
                            _selectedObjectCache.Add(new ExpressionItem { Expression = variable.Expression });
                    }
                }
            }
        }

        public void Search(string keyword)
        {
            // The search entry point of ISearchItemsContainer; it runs the same filter as the
            // Filter command.
            ExecuteFilterCommand(keyword);
        }

        protected override void SelectItemCommandExecute(object obj)
        {
            // In single-selection mode, choosing an item saves at once. In multi-selection mode,
            // picks stay open until an explicit save.
            if (!AllowMultiSelection)
            {
                SaveCommand.Execute(this);
            }
        }
        protected override void ClearSelectedObjectsCollection()
        {
            var multiSelectCollection = DataContext as MultiSelectCollectionView<VariableItem>;
            // Clears the selection and cache only when the content is flagged obsolete and is
            // empty or null. Either way, bindings are told to reread SelectedObjects.
            if (multiSelectCollection != null && IsContentObsolete && (Content == null || !Content.Any())) {
                multiSelectCollection.SelectedItems.Clear();
                _selectedObjectCache.Clear();
                Content = null;
            }
            RaisePropertyChanged("SelectedObjects");
        }
    }
}
