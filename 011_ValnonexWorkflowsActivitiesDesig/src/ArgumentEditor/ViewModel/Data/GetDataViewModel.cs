/*
 * Backs the editor for a data-read step. The user picks a schema data definition from a
 * name-sorted list that is fetched once from `SchemaMetadataClient`, then builds output rows
 * (`OutputItem`) through add and edit callbacks set by the host, along with a where-expression
 * that follows the chosen definition. Choosing a new definition rewrites the schema object name on
 * every row and passes the definition on to `WhereExpression`. `InternalConfirmSchemaObjectChange`
 * lets a caller check before a switch: it asks through `ConfirmSchemaObjectChange` and clears the
 * rows and the filter when the user agrees. Validation checks the filter first, then each row in
 * turn, then rejects repeated expressions, and it always reports to the visitor it was given.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Commands;
using Valnonex.WPF.Controls.Lookups;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class GetDataViewModel : ViewModelBase, ILoadDataContainer
    {
        private ModelItem _modelItem;

        private ObservableCollection<OutputItem> _outputItems;

        private OutputItem _selectedOutputItem;

        private IList<OutputItem> _selectedOutputItems;

        private readonly ICommand _saveCommand;

        private readonly ICommand _addCommand;

        private readonly ICommand _removeCommand;

        private readonly ICommand _editCommand;

        /// <summary>
        /// Set by the host, and `OnAddExecute` and `OnEditExecute` call them with no null check, so
        /// both must be assigned before those commands run. A null result from either means the
        /// user cancelled.
        /// </summary>
        private Func<ObjectAttributeReference> _getAddCommandResult;
        private Func<ObjectAttributeReference, ObjectAttributeReference> _getEditCommandResult;

        private WhereExpressionViewModel _whereExpression;
        private IList<SchemaEntryDescriptor> _dataDefinitions;
        private Func<bool> _confirmSchemaObjectChange;
        private SchemaEntryDescriptor _dataDefinition;

        public GetDataViewModel()
        {
            _outputItems = new ObservableCollection<OutputItem>();
            _whereExpression = new WhereExpressionViewModel(this);
            _saveCommand = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            _addCommand = new DelegateCommand(OnAddExecute, OnAddCanExecute);
            _removeCommand = new DelegateCommand(OnRemoveExecute, OnRemoveCanExecute);
            _editCommand = new DelegateCommand(OnEditExecute, OnEditCanExecute);

            // Exposes the private guard through a property that only this class can set, so a
            // caller can run it before changing `DataDefinition`.
            InternalConfirmSchemaObjectChange = InternalConfirmSchemaObjectChangeCommand;

            ItemsProvider = new DefaultItemsProvider(SearchForItems);
        }

        /// <summary>
        /// Returns true when the switch may go ahead. It asks only when there is something to lose
        /// (rows, or a non-empty filter), a confirmation callback is set and at least one
        /// definition exists. A "no" returns false and leaves everything as it was. A "yes" clears
        /// both rows and filter. With no callback or no definitions, it returns true and clears
        /// nothing.
        /// </summary>
        private bool InternalConfirmSchemaObjectChangeCommand()
        {
            if (OutputItems.Any() || !WhereExpression.IsEmpty)
            {
                if (_confirmSchemaObjectChange != null && DataDefinitions.Any())
                {
                    if (!_confirmSchemaObjectChange())
                    {
                        return false;
                    }

                    //Requirement:  1-Reset SelectobjectTable
                    //              2-Reset Result Variable
                    OutputItems.Clear();
                    WhereExpression.Clear();
                }
            }

            return true;
        }

        /// <summary>
        /// Search used by `ItemsProvider`. Blank or whitespace text returns the full list. Any
        /// other text keeps definitions whose Name, or non-blank DisplayName, starts with it,
        /// ignoring case. For example, "ord" keeps Name "Orders" and DisplayName "Order lines".
        /// </summary>
        private IEnumerable SearchForItems(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return DataDefinitions;

            return DataDefinitions.Where(a => a.Name.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) ||
                                              (!string.IsNullOrWhiteSpace(a.DisplayName) && a.DisplayName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        public Func<bool> ConfirmSchemaObjectChange
        {
            get { return _confirmSchemaObjectChange; }
            set { _confirmSchemaObjectChange = value; }
        }

        public Func<bool> InternalConfirmSchemaObjectChange { get; private set; }


        public Func<ObjectAttributeReference> GetAddCommandResult
        {
            get => _getAddCommandResult;
            set => _getAddCommandResult = value;
        }

        public Func<ObjectAttributeReference, ObjectAttributeReference> GetEditCommandResult
        {
            get => _getEditCommandResult;
            set => _getEditCommandResult = value;
        }

        public SchemaEntryDescriptor DataDefinition
        {
            get => _dataDefinition;
            // Returns early for the same instance, or for one whose Name matches ignoring case, so
            // setting an equal definition neither rewrites rows nor raises change notices.
            set
            {
                if( _dataDefinition == value)
                {
                    return;
                }

                if (_dataDefinition != null && value != null && _dataDefinition.Name.Equals(value.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _dataDefinition = value;

                foreach (var outputItem in OutputItems)
                {
                    // Only the name is written onto existing rows; it becomes null when the
                    // definition is cleared.
                    outputItem.SchemaObjectDescriptor.SchemaObjectName = _dataDefinition?.Name;
                }

                RaisePropertyChanged(() => DataDefinition);
                // The filter gets the new definition after listeners have been notified of the
                // change.
                _whereExpression.DataDefinition = _dataDefinition;
            }
        }

        public IItemsProvider ItemsProvider
        {
            get; private set;
        }

        /// <summary>
        /// `Guid.Empty` when no definition is chosen.
        /// </summary>
        public Guid SchemaId => DataDefinition == null ? Guid.Empty : DataDefinition.Id;

        public ModelItem ModelItem
        {
            get { return _modelItem; }
            set
            {
                _modelItem = value;
                _whereExpression.ActivityModelItem = _modelItem;
                RaisePropertyChanged("ModelItem");
            }
        }

        public ObservableCollection<OutputItem> OutputItems
        {
            get { return _outputItems; }
            set
            {
                _outputItems = value;
                RaisePropertyChanged("OutputItems");
            }
        }

        public OutputItem SelectedOutputItem
        {
            get { return _selectedOutputItem; }
            set
            {
                _selectedOutputItem = value;
                RaisePropertyChanged("SelectedOutputItem");
            }
        }

        public IList<OutputItem> SelectedOutputItems
        {
            get { return _selectedOutputItems; }
            set
            {
                _selectedOutputItems = value;
                RaisePropertyChanged("SelectedOutputItems");
            }
        }

        public IEnumerable<SchemaEntryDescriptor> DataDefinitions
        {
            get
            {
                // Fetched lazily on first read and kept for the life of this instance. A failed
                // fetch caches an empty list, so it is not retried and searches return nothing.
                if (_dataDefinitions == null)
                {
                    var result = SchemaMetadataClient.GetDataDefinitions();
                    if (!result.IsValid)
                    {
                        _dataDefinitions = new List<SchemaEntryDescriptor>();
                    }
                    else
                    {
                        _dataDefinitions = result.Result.OrderBy(a => a.Name).ToList();
                    }
                }

                return _dataDefinitions;
            }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        public ICommand AddCommand
        {
            get { return _addCommand; }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
        }

        public ICommand EditCommand
        {
            get { return _editCommand; }
        }


        public WhereExpressionViewModel WhereExpression
        {
            get => _whereExpression;
            set => _whereExpression = value;
        }

        /// <summary>
        /// Class maps to `EntryObject`; every other schema type, and no definition at all, maps to
        /// `Link`.
        /// </summary>
        public SchemaObjectType SchemaObjectType
        {
            get
            {
                if (DataDefinition != null)
                {
                    if (DataDefinition.SchemaType == SchemaType.Class)
                        return SchemaObjectType.EntryObject;

                    if (DataDefinition.SchemaType == SchemaType.Relationship)
                        return SchemaObjectType.Link;

                  
                    if (DataDefinition.SchemaType == SchemaType.StoredQuery)
                        return SchemaObjectType.Link;
                }

                return SchemaObjectType.Link;
            }
        }

        /// <summary>
        /// Order of checks: base, then the where-expression, whose validity is combined into
        /// `IsValid` with `&amp;=`. An empty row list ends there. Next, the first row that fails
        /// sets `ErrorMessage` with its 1-based position (the third row gives 3) and stops. Last, a
        /// repeated expression is reported. The `finally` hands this view model to the visitor on
        /// every return path.
        /// </summary>
        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            try
            {
                WhereExpression.Validate(errorMessageVisitor);
                IsValid &= WhereExpression.IsValid;

                if (OutputItems.Count == 0)
                {
                    return;
                }

                for (var i = 0; i < OutputItems.Count; i++)
                {
                    var item = OutputItems[i];

                    if (!item.Validate())
                    {
                        ErrorMessage = string.Format(Resources.InvalidOutputItemMessage, i + 1, item.ErrorMessage);
                        return;
                    }
                }

                // Groups on the row's expression string with default equality, so the match is
                // case-sensitive: "Name" and "name" are not duplicates. Only the first repeated
                // group found is reported, with its expression as the key.
                var duplicateExpressionItems = OutputItems.GroupBy(item => item.Expression)
                    .FirstOrDefault(group => group.Count() > 1);

                if (duplicateExpressionItems != null)
                {
                    ErrorMessage = string.Format(Resources.DuplicateOutputItemWithSameExpression, duplicateExpressionItems.Key);
                    return;
                }
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }

        /// <summary>
        /// Saving here only validates, with a fresh visitor, and passes the visitor text to
        /// `SetError` on failure; nothing is stored.
        /// </summary>
        private void OnSaveExecute(object obj)
        {
            ErrorMessageVisitor errorMessageVisitor = new ErrorMessageVisitor();

            bool isValid = Validate(errorMessageVisitor);

            if (!isValid)
            {
                SetError(errorMessageVisitor.ToString());
            }
        }

        private bool OnEditCanExecute(object obj)
        {
            return true;
        }

        private bool OnAddCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;

            return true;
        }

        /// <summary>
        /// Each requery runs the full validation, which includes a server check for any row whose
        /// reference changed since its last check.
        /// </summary>
        private bool OnSaveCanExecute(object obj)
        {
            if (IsReadOnly)
                return false;

            ErrorMessageVisitor errorMessageVisitor = new ErrorMessageVisitor();

            return Validate(errorMessageVisitor);
        }

        private void OnAddExecute(object arg)
        {
            var objAttribute = _getAddCommandResult();

            if (objAttribute != null)
            {
                // Rows take the definition's schema object type, and an empty id when no
                // definition is chosen.
                OutputItems.Add(new OutputItem(ModelItem, new SchemaObjectDescriptor(DataDefinition?.Id ?? Guid.Empty, SchemaObjectType, DataDefinition?.Name))
                {
                    ObjectAttributeReference = objAttribute
                });
            }
        }

        /// <summary>
        /// Removes the rows passed as the command parameter, which must all be `OutputItem` or
        /// `Cast` throws. Copying them to a list first means the loop does not walk a collection
        /// that may change as rows are removed.
        /// </summary>
        private void OnRemoveExecute(object arg)
        {
            if (arg is IList list)
            {
                var itemsToRemove = list.Cast<OutputItem>().ToList();
                itemsToRemove.ForEach(item => OutputItems.Remove(item));
            }
        }

        /// <summary>
        /// Enabled only when editing is allowed and the parameter is a non-empty list; anything
        /// else, including null, disables it.
        /// </summary>
        private bool OnRemoveCanExecute(object o)
        {
            if (IsReadOnly)
                return false;

            var param = o as IList;

            if (param != null && param.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Edits `SelectedOutputItem`, not the command parameter. Assigning the returned reference
        /// marks the row changed, so its next validation checks the expression with the server
        /// again.
        /// </summary>
        private void OnEditExecute(object arg)
        {
            if (SelectedOutputItem == null)
                return;

            var objAttribute = _getEditCommandResult(SelectedOutputItem.ObjectAttributeReference);

            if (objAttribute != null)
            {
                SelectedOutputItem.ObjectAttributeReference = objAttribute;
            }
        }

        /// <summary>
        /// Same path as save: validate with a fresh visitor and report failures through `SetError`.
        /// </summary>
        public void LoadData()
        {
            var errorMessageVisitor = new ErrorMessageVisitor();
            bool isValid = Validate(errorMessageVisitor);

            if (!isValid)
            {
                SetError(errorMessageVisitor.ToString());
            }
        }

        /// <summary>
        /// Reports into the caller's visitor and leaves showing any error to the caller.
        /// </summary>
        public void LoadData(ErrorMessageVisitor errorMessageVisitor)
        {
            Validate(errorMessageVisitor);
        }
    }
}
