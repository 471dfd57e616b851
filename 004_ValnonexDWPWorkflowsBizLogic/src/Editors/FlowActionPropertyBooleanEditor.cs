/*
 * Produces display text for a property edited as a Boolean. A condition value type goes through
 * CallActionFunction, with a callback that asks the value type service for a display string. An
 * expression is rendered the same way unless it is a static value. Static values, like every other
 * value type, show an empty string.
 */
using System;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
    public class FlowActionPropertyBooleanEditor : FlowActionPropertyEditorBase<FlowActionCommonEditorConfiguration>
    {
        protected readonly IValueTypeService ValueTypeService;

        public FlowActionPropertyBooleanEditor(IValueTypeService valueTypeService) => ValueTypeService = valueTypeService;

        static FlowActionPropertyBooleanEditor() => Names[typeof(FlowActionPropertyBooleanEditor)] = "Boolean";

        public override object GetDisplayValue(
            ValuePlaceholder valuePlaceholder,
            FlowActionPropertyInfo actionProperty,
            FlowActionItemBase documentAction)
        {
            // Arm order matters: the static-expression pattern must precede the general expression
            // arm. Otherwise static values would be rendered instead of left blank.
            return valuePlaceholder.ToValueType() switch
            {
                ConditionValueType condition => condition.CallActionFunction<object>(v => ValueTypeService.GetDisplayString(v, actionProperty, Context.Document)),
                ExpressionValueType { IsStaticValue: true } => (object)"",
                ExpressionValueType expressionValueType => ValueTypeService.GetDisplayString(expressionValueType, actionProperty, Context.Document),
                _ => (object)"",
            };
        }
    }
}
