/*
 * Holds one output row: an `ObjectAttributeReference` (an expression plus the name and type of its
 * result variable), the schema object it reads from, and the activity model item used to look up
 * workflow variables. Validation checks the local fields first. It then asks
 * `SchemaMetadataClient` whether the expression is a single valid column, but only after the
 * reference has been replaced since the last check, and otherwise reuses the cached message.
 * Finally it checks that the result variable exists as an out variable of the workflow.
 */
using System;
using System.Activities.Presentation.Model;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class OutputItem : ViewModelBase
    {
        private ObjectAttributeReference _objectAttributeReference;
        private readonly ModelItem _activityModelitem;
        private readonly SchemaObjectDescriptor _schemaObjectDescriptor;
        /// <summary>
        /// `_isChanged` starts false and is set by every assignment of the reference, so a row gets
        /// its first server check after its reference is first set. `_errorMessageCached` holds
        /// that check's outcome for later validations.
        /// </summary>
        private bool _isChanged;
        private string _errorMessageCached;

        public OutputItem(ModelItem activityModelitem, SchemaObjectDescriptor schemaObjectDescriptor)
        {
            _activityModelitem = activityModelitem;
            _schemaObjectDescriptor = schemaObjectDescriptor;
        }

        public ObjectAttributeReference ObjectAttributeReference
        {
            get
            {
                return _objectAttributeReference;
            }
            set
            {
                _objectAttributeReference = value;
                // Marked changed on any assignment, even of the same value.
                _isChanged = true;
                NotifyUpdate();
            }
        }

        public string Expression
        {
            // Reads through the reference with no null check, so both getters need
            // `ObjectAttributeReference` to be set first.
            get { return ObjectAttributeReference.Expression; }
        }

        public string ResultVariable
        {
            get { return ObjectAttributeReference.ResultVariableName; }
        }

        public SchemaObjectDescriptor SchemaObjectDescriptor
        {
            get { return _schemaObjectDescriptor; }
        }

        public void NotifyUpdate()
        {
            RaisePropertyChanged("Expression");
            RaisePropertyChanged("ResultVariable");
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);

            try
            {
                // An empty or whitespace-only expression is rejected before any other check.
                if (string.IsNullOrEmpty(Expression) || string.IsNullOrEmpty(Expression.Trim()))
                {
                    ErrorMessage = Resources.ExpressionIsEmptyMessage;
                    return;
                }

                if (ObjectAttributeReference == null ||
                    string.IsNullOrEmpty(ObjectAttributeReference.ResultVariableName) ||
                    string.IsNullOrEmpty(ObjectAttributeReference.ResultVariableName.Trim()))
                {
                    ErrorMessage = Resources.ResultVariableNameIsEmpty;
                    return;
                }

                if (ObjectAttributeReference.ResultType == null)
                {
                    ErrorMessage = Resources.ResultTypeIsEmpty;
                    return;
                }

                if (_isChanged)
                {
                    try
                    {
                        // Sends the expression with " as TestColumn" appended, so that it is
                        // checked as a column list. "a, b" becomes "a, b as TestColumn" and comes
                        // back as two columns, which is rejected below.
                        var schemaValidationResult =
                            SchemaMetadataClient.ValidateColumn(_schemaObjectDescriptor,
                                $"{ObjectAttributeReference.Expression} as TestColumn");

                        // Two levels of failure: the outer result covers the call itself, and
                        // `Result.IsValid` covers the expression that was checked.
                        if (!schemaValidationResult.IsValid)
                        {
                            ErrorMessage = schemaValidationResult.ErrorMessage;
                            return;
                        }

                        if (schemaValidationResult.Result.IsValid)
                        {
                            if (schemaValidationResult.Result.Columns.Length > 1)
                            {
                                ErrorMessage = Resources.AsqlExpressionContainsMultipleColumns;
                                return;
                            }
                        }
                        else
                        {
                            ErrorMessage = schemaValidationResult.Result.ErrorMessage;
                            return;
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the message as it stands after the
                        // check becomes the cached result until the reference changes again.
                        _isChanged = false;
                        _errorMessageCached = ErrorMessage;
                    }
                }
                else
                {
                    // An unchanged row reuses the last server outcome and does not call the server
                    // again.
                    ErrorMessage = _errorMessageCached;
                }

                // Runs on every validation, cached or not, so a row fails once its result variable
                // is no longer an out variable of the workflow.
                var validationManager = new WorkflowVariableManager(_activityModelitem);
                var variables = validationManager.GetVariables(System.Activities.ArgumentDirection.Out, isBaseType: false);
                if (!variables.ContainsKey(ObjectAttributeReference.ResultVariableName))
                {
                    ErrorMessage = string.Format(Resources.VariableNotFoundMessage, ObjectAttributeReference.ResultVariableName);
                    return;
                }
            }
            finally
            {
                errorMessageVisitor.Accept(this);
            }
        }
    }
}
