/*
 * Builds the text label shown for a dynamic value that points into a flow action, in the form
 * ActionName.Field. It finds the action in the document and asks the flow action service for the
 * entity name and for the property that describes the value. It then asks the schema expression
 * service for an expression over that entity, following the value's relation ids. If that
 * expression has a display value, it becomes the field part; otherwise the value's base id is
 * used.
 */
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.BizLogic.Extensions;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    public class DisplayValueCalculatorService : IDisplayValueCalculatorService
    {
        private readonly IFlowActionService flowActionService;

        private readonly ISchemaExpressionService schemaExpressionService;

        private readonly IDocumentActionService documentActionService;

        public DisplayValueCalculatorService(IFlowActionService flowActionService, ISchemaExpressionService schemaExpressionService, IDocumentActionService documentActionService)
        {
            this.flowActionService = flowActionService;
            this.schemaExpressionService = schemaExpressionService;
            this.documentActionService = documentActionService;
        }

        public string GetDisplayValue(FlowDocumentModel document, DynamicObjectValueType dynamicValue, FlowActionPropertyInfo actionProperty)
        {
            // A null document, or an action id that is not in the document, yields an empty string
            // instead of an error.
            FlowActionItemBase flowAction = document?.GetAction(dynamicValue.ActionId);

            if (flowAction == null)
            {
                return "";
            }

            (string entityName, FlowActionPropertyInfo resultActionProperty) = flowActionService.GetEntityName(document, dynamicValue.ActionId, dynamicValue, actionProperty);

            // entityName is passed by ref, so the expression service may replace it. The
            // multiple-selection flag is true only for the MultipleEnumerationSelectSQL editor,
            // and the editor and data type come from the incoming property, not the resolved one.
            var asqlExpression = schemaExpressionService.GetExpression(ref entityName, dynamicValue.RelationIds, actionProperty.Editor == FlowActionPropertyEditorType.MultipleEnumerationSelectSQL, actionProperty.DataType);

            bool requiresDisplayValue = !asqlExpression.DisplayValue.IsNullOrEmpty();

            // A non-output property uses its own title. An output property uses the action's title
            // in this document, and falls back to the property title when that title is null.
            string actionName = !resultActionProperty.IsOutput ? resultActionProperty.Title : documentActionService.GetActionTitle(flowAction, document) ?? resultActionProperty.Title;

            // Example: action name "Approve" with display value "Name" gives "Approve.Name"; with
            // no display value and base id "Status" it gives "Approve.Status".
            return requiresDisplayValue 
                    ? $"{actionName}.{asqlExpression.DisplayValue}" 
                    : $"{actionName}.{dynamicValue.BaseId}";
        }
    }
}
