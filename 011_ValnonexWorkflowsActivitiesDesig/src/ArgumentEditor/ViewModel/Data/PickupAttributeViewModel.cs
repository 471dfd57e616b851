/*
 * Edits a schema attribute whose value comes from a pickup list. The edit command builds picker
 * arguments from SchemaAttribute and the stored filter. It wraps the current value in a content
 * request and opens the static browse call. The picked PickupReference is written back into
 * ObjectReference. The result of that call sets the outcome: null leaves the value alone, an empty
 * list clears it, and anything else replaces it. Every outcome except null raises a value change.
 */
using System;
using System.Diagnostics;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows.Input;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowsePickupValue;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    public class PickupAttributeViewModel : AttributeValueBaseViewModel, ISchemaAttributeViewModel
    {
        /// <summary>
        /// Set only by the constructor. It is passed unchanged into every editor argument set, and
        /// Clone hands it on.
        /// </summary>
        private string _filter;
        private readonly ICommand _editCommand;

        public SchemaAttribute SchemaAttribute { get; set; }

        public override ICommand EditCommand
        {
            get
            {
                return _editCommand;
            }
        }

        public override string ValueTitle
        {
            get
            {
                return (ObjectReference as PickupReference)?.ToString();
            }
        }
        /// <summary>
        /// When true, the editor arguments forbid variables, since AllowVariable is set to its
        /// negation. Static values stay allowed in every case.
        /// </summary>
        public bool DisableVariableView { get; set; }

        public PickupAttributeViewModel(bool isReadOnly, string filter)
        {
            IsReadOnly = isReadOnly;
            _filter = filter;
            // The command calls ShowEditorDialog. That method reads SchemaAttribute and
            // AttributeViewModel.ActivityModelItem, so both must be set before the command runs.
            _editCommand = new EditAttributeDelegateCommand(() => ShowEditorDialog());
        }

        public void ShowEditorDialog()
        {
            Debug.WriteLine("Input ObjectReference: {0}", ObjectReference);
            var pickupReference = ObjectReference as PickupReference;
            Debug.WriteLine("Input PickupReference: {0}", pickupReference);

            // Single selection only. Missing column names fall back to "Value" and
            // "DisplayString". The value type is the general CLR type mapped from the attribute's
            // data type.
            var pickupEditorArgumentsAttribute = new PickupEditorArgumentsAttribute { AllowStatic = true, AllowVariable = !DisableVariableView, MultiSelect = false, PickupClassName = SchemaAttribute.PickupDataDefinition.Name, Filter = _filter, ValueColumnName = SchemaAttribute.PickupValueDbColumnName ?? "Value", DisplayStringColumnName = SchemaAttribute.PickupDataDefinition.DisplayExpression ?? "DisplayString", ValueType = DataTypeManager.Instance.GetGeneralType(SchemaAttribute.Datatype) };

            // The current reference is passed as the initial value, with isArray false and the
            // read-only flag of this view model.
            IList<PickupReference> values = BrowsePickupValue.BrowsePickupValue.GetPickupValues(GetRequest(pickupReference, pickupEditorArgumentsAttribute, AttributeViewModel.ActivityModelItem, false, IsReadOnly, SchemaAttribute.Name, SchemaAttribute.DisplayName));
            // Null from the browse call means the dialog was left without a result. The value
            // stays unchanged and no change event is raised.
            if (values == null)
            {
                return;
            }
            // An empty list is an explicit clear.
            if (values.Count == 0)
            {
                ObjectReference = null;
            }
            else
            {
                // With MultiSelect false, one item is expected. If several come back, the last
                // non-null one wins. If all are null, the value stays as it was, but a change is
                // still raised below.
                foreach (var val in values)
                {
                    if (val != null)
                    {
                        ObjectReference = val;
                    }
                }
            }
            RaiseValueChanged();
        }

        public override object Clone()
        {
            var clone = new PickupAttributeViewModel(IsReadOnly, _filter);
            clone.SchemaAttribute = SchemaAttribute;
            clone.ObjectReference = ObjectReference;
            return clone;
        }

        /// <summary>
        /// Normalizes the incoming value into the list form the content request expects. Example: a
        /// single PickupReference r becomes a one-element list [r]. An InArgument is unwrapped only
        /// when its expression is a literal list or a literal single reference. Null or any other
        /// shape gives a null initial value.
        /// </summary>
        private static PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> GetRequest(object propertyValue, PickupEditorArgumentsAttribute args, ModelItem activity, bool isArray, bool isReadOnly, string name, string displayName)
        {
            object pName = propertyValue;
            IList<PickupReference> value = null;
            var inArgument = pName as InArgument;
            if (inArgument != null)
            {
                var exp = inArgument.Expression as System.Activities.Expressions.Literal<IList<PickupReference>>;
                if (exp != null)
                {
                    value = exp.Value;
                }
                // This check runs after the list check. If the expression is a single-reference
                // literal, it overwrites any earlier result.
                var exp2 = inArgument.Expression as System.Activities.Expressions.Literal<PickupReference>;
                if (exp2 != null)
                {
                    value = new List<PickupReference> { exp2.Value };
                }
            }
            else
            {
                IList<PickupReference> argumentValueAsList = pName as IList<PickupReference>;
                if (argumentValueAsList != null)
                {
                    value = argumentValueAsList;
                }
                var argumentValueAsPickupRef = pName as PickupReference;
                if (argumentValueAsPickupRef != null)
                {
                    value = new List<PickupReference>() { argumentValueAsPickupRef };
                }
            }
            var contentRequest =
                new PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference>(value, args,
                                                        isArray, activity, name, displayName,
                                                        isReadOnly);
            return contentRequest;
        }

        /// <summary>
        /// Only null counts as empty, so any stored reference makes the attribute non-empty.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return ObjectReference == null;
            }
        }
    }
}
