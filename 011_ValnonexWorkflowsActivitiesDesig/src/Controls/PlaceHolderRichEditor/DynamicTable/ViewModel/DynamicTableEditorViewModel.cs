/*
 * A WPF view model for editing a dynamic table: picking a schema data definition, building a where
 * expression over it, and adding, editing, removing and reordering the table's columns. The fuller
 * constructor copies the stored schema object name and where expression out of a
 * DynamicTableViewModel into this editor, and OnSaveExecute writes the chosen definition name and
 * the edited expression back to it. Changing the data definition while columns or a where
 * expression exist asks the host through ConfirmSchemaObjectChange and clears both once approved.
 * Add and edit pass the column to host callbacks that decide whether the change is kept. Save is
 * enabled only while the editor is not read-only and validation passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Commands;
using Valnonex.WPF.Controls.Lookups;
using ModelItem = System.Activities.Presentation.Model.ModelItem;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    public class DynamicTableEditorViewModel : ViewModelBase
    {
        private ModelItem _modelItem;
        /// <summary>
        /// Lazily filled cache behind DataDefinitions; it stays null until first read and is never
        /// refreshed afterwards.
        /// </summary>
        private IList<SchemaEntryDescriptor> _dataDefinitions;
        private DynamicTableViewModel _dynamicTableViewModel;
        private SchemaEntryDescriptor _dataDefinition;

        /// <summary>
        /// This constructor leaves DynamicTableViewModel null, so a table must be assigned before
        /// DataDefinition is set or any command runs, since both dereference it.
        /// </summary>
        public DynamicTableEditorViewModel(ModelItem activityModelItem, string prefix, bool isReadOnly = false)
        {
            // WhereExpression must exist before ModelItem is assigned, because the ModelItem
            // setter writes WhereExpression.ActivityModelItem.
            WhereExpression = new WhereExpressionViewModel(this) { ParametersPrefix = prefix + "WhereExpression" };
            ModelItem = activityModelItem;
            SaveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            AddCommand = new DelegateCommand(OnAddExecute, OnAddCanExecute);
            RemoveCommand = new DelegateCommand(OnRemoveExecute, OnRemoveCanExecute);
            EditCommand = new DelegateCommand(OnEditExecute, OnEditCanExecute);
            UpCommand = new DelegateCommand(OnUpExecute, OnUpCanExecute);
            DownCommand = new DelegateCommand(OnDownExecute, OnDownCanExecute);
            IsReadOnly = isReadOnly;
            // IsEnabled is derived from IsReadOnly, which was just set, so bindings are told to
            // re-read it.
            RaisePropertyChanged(() => IsEnabled);

            ItemsProvider = new DefaultItemsProvider(SearchForItems);
        }

        public ICommand UpCommand { get; }

        public ICommand DownCommand { get; }

        /// <summary>
        /// Starts from an empty table, so there is no stored schema name or where expression to
        /// load.
        /// </summary>
        public DynamicTableEditorViewModel(ResourceDescriptor resourceDescriptor, ModelItem activityModelItem, string prefix) : this(activityModelItem, prefix, false)
        {
            DynamicTableViewModel = new DynamicTableViewModel();
            ResourceDescriptor = resourceDescriptor;
        }

        public ResourceDescriptor ResourceDescriptor { get; set; }

        public bool IsEnabled => !IsReadOnly;

        /// <summary>
        /// Loads an existing table into the editor. ConfirmSchemaObjectChange cannot have been
        /// assigned yet, because object initializers run after the constructor, so setting
        /// DataDefinition here skips the prompt and keeps the table's columns.
        /// </summary>
        public DynamicTableEditorViewModel(DynamicTableViewModel dynamicTable, ResourceDescriptor resourceDescriptor, ModelItem activityModelItem, string prefix, bool isReadOnly = false) : this(activityModelItem, prefix, isReadOnly)
        {
            DynamicTableViewModel = dynamicTable;
            ResourceDescriptor = resourceDescriptor;
            // Reading DataDefinitions fetches the metadata list on first use. The name match
            // ignores case; no match gives null, and SingleOrDefault throws if two definitions
            // match.
            if (DynamicTableViewModel.ShemaObjectName != null)
                DataDefinition = DataDefinitions.SingleOrDefault(a => a.Name.Equals(DynamicTableViewModel.ShemaObjectName, StringComparison.OrdinalIgnoreCase));
            // ObjectWhereExpression is read without a null check, so the passed table must carry
            // one.
            WhereExpression.Expression = DynamicTableViewModel.ObjectWhereExpression.ExpressionTemplate;
            WhereExpression.ParametersPrefix = DynamicTableViewModel.ObjectWhereExpression.ParametersPrefix;

            foreach (var objectExpressionParameter in DynamicTableViewModel.ObjectWhereExpression.Parameters)
            {
                // Stored parameters are rebuilt as editor Parameter objects bound to
                // WhereExpression, so the editor starts from the saved state.
                WhereExpression.Parameters.Add(Parameter.CreateFromObjectExpressionParameter(objectExpressionParameter, WhereExpression));
            }
        }

        public DynamicTableViewModel DynamicTableViewModel
        {
            get => _dynamicTableViewModel;
            set
            {
                if (_dynamicTableViewModel == value)
                    return;

                _dynamicTableViewModel = value;

                RaisePropertyChanged(() => DynamicTableViewModel);
            }
        }


        /// <summary>
        /// Host callback asked before a definition change would discard work; returning false keeps
        /// the current definition. When it is null, the change goes through and nothing is cleared.
        /// </summary>
        public Func<bool> ConfirmSchemaObjectChange { get; set; }

        /// <summary>
        /// Host callback that shows a new column; the column is added only when it returns true.
        /// </summary>
        public Func<DynamicColumnViewModel, bool> AddColumnCommandResult { get; set; }

        /// <summary>
        /// Host callback that edits the selected column in place; returning false rolls the column
        /// back.
        /// </summary>
        public Func<DynamicColumnViewModel, bool> EditColumnCommandResult { get; set; }

        public SchemaEntryDescriptor DataDefinition
        {
            get => _dataDefinition;
            set
            {
                if (_dataDefinition == value)
                    return;

                // The prompt appears only when something would be lost (columns or a non-empty
                // expression), a callback is set and at least one definition was loaded.
                if ((DynamicTableViewModel.DynamicColumns.Any() || !WhereExpression.IsEmpty) && ConfirmSchemaObjectChange != null && DataDefinitions.Any())
                {
                    if (!ConfirmSchemaObjectChange())
                    {
                        // The refusal leaves the field unchanged. The notification is queued on
                        // the dispatcher at ContextIdle priority, so it is raised after the
                        // current input and binding work finishes rather than inside this setter.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => RaisePropertyChanged("SchemaObjectName")), DispatcherPriority.ContextIdle, null);

                        return;
                    }

                    // After approval the old columns and expression no longer fit the new schema,
                    // so the columns, table width and expression are reset before the new value is
                    // stored.
                    DynamicTableViewModel.ClearDynamicColumns();
                    DynamicTableViewModel.UpdateWidth();
                    WhereExpression.Clear();
                }

                _dataDefinition = value;

                RaisePropertyChanged(nameof(DataDefinition));
                // The expression editor gets the new definition, so conditions are built against
                // its fields.
                WhereExpression.DataDefinition = _dataDefinition;
            }
        }

        /// <summary>
        /// Guid.Empty stands for no definition selected.
        /// </summary>
        public Guid SchemaId => DataDefinition == null ? Guid.Empty : DataDefinition.Id;

        public ModelItem ModelItem
        {
            get { return _modelItem; }
            set
            {
                _modelItem = value;
                WhereExpression.ActivityModelItem = _modelItem;
                RaisePropertyChanged(nameof(ModelItem));
            }
        }

        public IEnumerable<SchemaEntryDescriptor> DataDefinitions
        {
            get
            {
                if (_dataDefinitions == null)
                {
                    var response = SchemaMetadataClient.GetDataDefinitions();
                    // The list is sorted by Name. A failed response leaves an empty list, which is
                    // cached too, so the fetch is not retried for this instance.
                    _dataDefinitions = response.IsValid ? response.Result.OrderBy(a => a.Name).ToList() : new List<SchemaEntryDescriptor>();
                }

                return _dataDefinitions;
            }
        }

        public ICommand SaveCommand { get; }

        public ICommand AddCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand EditCommand { get; }
        public WhereExpressionViewModel WhereExpression { get; }

        /// <summary>
        /// Only SchemaType.ObjectType maps to ObjectType; every other schema type, and a null
        /// definition, map to Category.
        /// </summary>
        public SchemaObjectType SchemaObjectType
        {
            get
            {
                if (DataDefinition != null)
                    switch (DataDefinition.SchemaType)
                    {
                        case SchemaType.FilterQuery:
                            return SchemaObjectType.Category;
                        case SchemaType.ObjectType:
                            return SchemaObjectType.ObjectType;
                        case SchemaType.InventoryInfoType:
                            return SchemaObjectType.Category;
                        default:
                            return SchemaObjectType.Category;
                    }

                return SchemaObjectType.Category;
            }
        }

        public IItemsProvider ItemsProvider { get; }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {
                // If the expression fails, validity is combined and the column check is skipped,
                // so only the expression's errors are reported.
                if (!WhereExpression.Validate(errorMessageVisitor))
                {
                    IsValid &= WhereExpression.IsValid;
                    return;
                }
                IsValid &= WhereExpression.IsValid;

                // A table with no columns gets an error message.
                if (DynamicTableViewModel.DynamicColumns.Count == 0)
                {
                    ErrorMessage = string.Format(Resources.DynamicTableWithoutColumnsMessage);
                    return;
                }
                    
            }
            finally
            {
                // Runs on every path, including the early returns, so the visitor always collects
                // this view model's state.
                errorMessageVisitor.Accept(this);
            }
            
        }

        private void OnSaveExecute(object obj)
        {
            // A null definition stores a null name. The parameters are copied into new
            // ObjectExpressionParameter objects, so later edits in the editor do not change the
            // saved expression.
            DynamicTableViewModel.ShemaObjectName = DataDefinition?.Name;
            DynamicTableViewModel.ObjectWhereExpression = new ObjectExpression()
            {
                ExpressionTemplate = WhereExpression.Expression,
                ParametersPrefix = WhereExpression.ParametersPrefix,
                Parameters = WhereExpression.Parameters.Select(p =>
                    new ObjectExpressionParameter()
                    {
                        Name = p.Name,
                        VariableName = p.Variable,
                        VariableType = p.Type.VariableValueType,
                        IsExpression = p.IsExpression
                    }).ToList()
            };
        }

        private bool OnUpCanExecute(object arg)
        {
            // Uses the column's stored Index, while the move below uses its position in the
            // collection; UpdateColumnIndexes keeps the two in step after each move or removal.
            return !IsReadOnly && DynamicTableViewModel.DynamicColumns.Count > 1 &&
                   DynamicTableViewModel.SelectedCurrentColumn != null &&
                   DynamicTableViewModel.SelectedCurrentColumn.Index > 0;
        }

        /// <summary>
        /// For columns A, B, C with B selected: oldIndex 1, newIndex 0, and Move gives B, A, C
        /// before the indexes are renumbered 0 to 2.
        /// </summary>
        private void OnUpExecute(object arg)
        {
            var columns = DynamicTableViewModel.DynamicColumns;

            var oldIndex = columns.IndexOf(DynamicTableViewModel.SelectedCurrentColumn);
            var newIndex = oldIndex - 1;

            if (newIndex < 0)
                return;

            columns.Move(oldIndex, newIndex);
            DynamicTableViewModel.UpdateColumnIndexes();
        }

        private bool OnDownCanExecute(object arg)
        {
            // With three columns, Down is enabled only for stored indexes 0 and 1.
            return !IsReadOnly && DynamicTableViewModel.DynamicColumns.Count > 1 &&
                   DynamicTableViewModel.SelectedCurrentColumn != null &&
                   DynamicTableViewModel.SelectedCurrentColumn.Index < DynamicTableViewModel.DynamicColumns.Count - 1;
        }

        private void OnDownExecute(object arg)
        {
            var columns = DynamicTableViewModel.DynamicColumns;

            var oldIndex = columns.IndexOf(DynamicTableViewModel.SelectedCurrentColumn);
            var newIndex = oldIndex + 1;

            // For the last of three columns, oldIndex 2 gives newIndex 3, which is not less than
            // Count, so nothing moves.
            if (newIndex >= columns.Count)
                return;

            columns.Move(oldIndex, newIndex);
            DynamicTableViewModel.UpdateColumnIndexes();
        }

        private bool OnEditCanExecute(object obj)
        {
            // Returns true even when read-only; OnEditExecute checks for a selection itself.
            return true;
        }

        private bool OnAddCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;
            return true;
        }

        /// <summary>
        /// Runs a full validation each time the command system queries it, and as a side effect
        /// sets or clears the visible error text.
        /// </summary>
        private bool OnSaveCanExecute(object obj)
        {

            if (IsReadOnly)
                return false;

            var errorMessageVisitor = new ErrorMessageVisitor();

            var result = Validate(errorMessageVisitor);

            if (result)
            {
                SetNoError();
            }
            else
            {
                SetError(errorMessageVisitor.ToString());
            }
            return result;

        }

        private void OnAddExecute(object arg)
        {
            var isWidth100 = DynamicTableViewModel.IsWidth100;

            // The new column's index equals the current count, so it goes at the end. It inherits
            // the table's full-width setting and takes the first available font size.
            var dynamicColumn = new DynamicColumn(DynamicTableViewModel.DynamicColumns.Count, isWidth100, FontSizeDataProvider.FontSizes[0].Model);

            var dynamicColumnViewModel = new DynamicColumnViewModel(DynamicTableViewModel, dynamicColumn);

            // With no callback set, Add does nothing.
            if (AddColumnCommandResult != null)
            {
                var result = AddColumnCommandResult(dynamicColumnViewModel);

                if (result)
                {
                    DynamicTableViewModel.AddDynamicColumn(dynamicColumnViewModel);
                }
            }
        }

        private void OnRemoveExecute(object arg)
        {
            // The argument is expected to be the list of selected columns; any item that is not a
            // DynamicColumnViewModel makes Cast throw.
            if (arg is IList && ((IList)arg).Count > 0)
            {
                // The selection is copied first, so the passed list is not enumerated while
                // columns are removed.
                var l = ((IList)arg).Cast<DynamicColumnViewModel>().ToList();
                l.ForEach(item =>
                    DynamicTableViewModel.DynamicColumns.Remove(item)
                );
                DynamicTableViewModel.UpdateColumnIndexes();
            }
        }

        private bool OnRemoveCanExecute(object o)
        {
            return !IsReadOnly && o is IList && ((IList)o).Count > 0;
        }

        private void OnEditExecute(object arg)
        {
            if (DynamicTableViewModel?.SelectedCurrentColumn != null)
            {
                if (EditColumnCommandResult != null)
                {
                    // The model is snapshotted before the callback, because the callback edits the
                    // live column; on cancel the snapshot is restored.
                    var oldColumn = DynamicTableViewModel.SelectedCurrentColumn.Model.Clone() as DynamicColumn;

                    var result = EditColumnCommandResult(DynamicTableViewModel.SelectedCurrentColumn);

                    if (!result)
                        DynamicTableViewModel.RollbackColumnChanges(oldColumn);
                }
            }
        }

        private IEnumerable SearchForItems(string searchText)
        {
            // Blank input returns the full sorted list.
            if (string.IsNullOrWhiteSpace(searchText)) return DataDefinitions;

            // Case-insensitive prefix match on Name, or on DisplayName when it is not blank; "inv"
            // matches a definition named "Inventory" or one displayed as "Invoice list".
            return DataDefinitions.Where(a => a.Name.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) || !string.IsNullOrWhiteSpace(a.DisplayName) &&
                    a.DisplayName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}
