/*
 * Turns an expression value type into display text for a flow action property. GetDisplayString
 * first asks ToExpressionValueMembers for condition members, and if there are any it hands each
 * one to the condition display extractor. Otherwise it walks the dynamic object values and
 * resolves each referenced action, through the flow action service and the schema expression
 * service, into a "title.path" string. GetDisplayPropertyTitle does the same per-value walk but
 * asks for property-name expressions and returns only the path or the property title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Schema;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public class ValueTypeService : IValueTypeService
    {
        private readonly ISchemaExpressionService _schemaExpressionService;
        private readonly IFlowActionService _flowActionService;
        private readonly IDocumentActionService _documentActionService;
        private readonly IConditionDisplayValueExtractor _conditionDisplayValueExtractor;
        /// <summary>
        /// Placeholder added for a dynamic value whose ActionId does not resolve to an action in
        /// the document, so each dynamic value still yields one entry.
        /// </summary>
        private const string NotSpecified = "Not Specified";

        public ValueTypeService(ISchemaExpressionService schemaExpressionService, IFlowActionService flowActionService, IDocumentActionService documentActionService, IConditionDisplayValueExtractor conditionDisplayValueExtractor)
        {
            _schemaExpressionService = schemaExpressionService;
            _flowActionService = flowActionService;
            _documentActionService = documentActionService;
            _conditionDisplayValueExtractor = conditionDisplayValueExtractor;
        }

        public object GetDisplayString(ExpressionValueType valueType, FlowActionPropertyInfo actionProperty, FlowDocumentModel document)
        {
            // Only actionProperty and document are checked here; valueType is used as given.
            actionProperty = actionProperty ?? throw new ArgumentNullException(nameof(actionProperty));
            document = document ?? throw new ArgumentNullException(nameof(document));
            var convertedValues = new List<string>();
            var conditionMemberExpressions = valueType.ToExpressionValueMembers();
            if (conditionMemberExpressions.Count > 0)
            {
                // SelectMany is deferred, so the extractor runs only when the caller enumerates
                // the result, and the dynamic-value path below is skipped entirely.
                return conditionMemberExpressions.SelectMany(conditionMemberExpression => _conditionDisplayValueExtractor.GetDisplayValue(conditionMemberExpression, document, actionProperty));
            }

            if (valueType.Values != null)
            {
                // OfType drops values that are not DynamicObjectValueType, so they add no entry at
                // all.
                foreach (var dynamicObjectValue in valueType.Values.OfType<DynamicObjectValueType>())
                {
                    var action = document.GetAction(dynamicObjectValue.ActionId);
                    if (action == null)
                    {
                        convertedValues.Add(NotSpecified);
                        continue;
                    }

                    // GetEntityName supplies the starting property name and the property info of
                    // the referenced action; the name is passed by ref into GetExpression, which
                    // may replace it.
                    var (actionPropertyName, actionFlowActionPropertyInfo) = _flowActionService.GetEntityName(document, dynamicObjectValue.ActionId, dynamicObjectValue, actionProperty);
                    var expression = _schemaExpressionService.GetExpression(ref actionPropertyName, dynamicObjectValue.RelationIds, actionProperty.Editor == FlowActionPropertyEditorType.EntitySchemaItemPath, ParameterDataType.String, null);
                    // For an output property the action's own title is preferred, falling back to
                    // the property title when that is null; otherwise the property title is used,
                    // and null property info gives a null title.
                    var title = actionFlowActionPropertyInfo?.IsOutput == true ? _documentActionService.GetActionTitle(action, document) ?? actionFlowActionPropertyInfo.Title : actionFlowActionPropertyInfo?.Title;
                    // Example: title "Approve" with DisplayValue "Owner.Name" gives
                    // "Approve.Owner.Name"; an empty DisplayValue gives just "Approve".
                    convertedValues.Add(expression.DisplayValue.IsNullOrEmpty() ? title : $"{title}.{expression.DisplayValue}");
                }
            }
            else
            {
                // A null Values list gives one empty string here, whereas GetDisplayPropertyTitle
                // returns an empty array for the same input.
                convertedValues.Add("");
            }

            // The declared return type is object: this path returns a string array, the condition
            // path an enumerable.
            return convertedValues.ToArray();
        }

        public object GetDisplayPropertyTitle(ExpressionValueType valueType, FlowActionPropertyInfo actionProperty, FlowDocumentModel document)
        {
            actionProperty = actionProperty ?? throw new ArgumentNullException(nameof(actionProperty));
            document = document ?? throw new ArgumentNullException(nameof(document));
            // A null valueType, a null Values list or an empty list returns an empty array.
            if ((valueType?.Values?.Count ?? 0) <= 0)
            {
                return Array.Empty<string>();
            }

            var convertedValues = new List<string>();
            foreach (var dynamicObjectValue in valueType.Values.OfType<DynamicObjectValueType>())
            {
                var action = document.GetAction(dynamicObjectValue.ActionId);
                if (action == null)
                {
                    convertedValues.Add(NotSpecified);
                    continue;
                }

                var (actionPropertyName, actionFlowActionPropertyInfo) = _flowActionService.GetEntityName(document, dynamicObjectValue.ActionId, dynamicObjectValue, actionProperty);
                // Same resolution as in GetDisplayString, but requesting
                // ParameterDataType.PropertyName instead of String.
                var expression = _schemaExpressionService.GetExpression(ref actionPropertyName, dynamicObjectValue.RelationIds, actionProperty.Editor == FlowActionPropertyEditorType.EntitySchemaItemPath, ParameterDataType.PropertyName, null);
                // The action title is not prefixed here; the path itself is returned, or the
                // property title when the path is empty.
                convertedValues.Add(expression.DisplayValue.IsNullOrEmpty() ? actionFlowActionPropertyInfo?.Title : expression.DisplayValue);
            }

            return convertedValues.ToArray();
        }
    }
}
