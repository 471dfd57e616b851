/*
 * Produces display text for properties using the "Date" editor. An expression value type is
 * rendered by the value type service against the context document. Any other value type gives an
 * empty string array, so the returned object differs in kind depending on the stored value.
 */
using System;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
    public class FlowActionPropertyDateEditor : FlowActionPropertyEditorBase<FlowActionCommonEditorConfiguration>
    {
        private readonly IValueTypeService _valueTypeService;

        public FlowActionPropertyDateEditor(IValueTypeService valueTypeService) => _valueTypeService = valueTypeService;

        static FlowActionPropertyDateEditor() => Names[typeof(FlowActionPropertyDateEditor)] = "Date";

        public override object GetDisplayValue(
            ValuePlaceholder valuePlaceholder,
            FlowActionPropertyInfo actionProperty,
            FlowActionItemBase documentAction)
        {
            // The conversion is not wrapped here, so an exception from ToValueType reaches the
            // caller. Context must already be set by InitContext.
            return valuePlaceholder.ToValueType() is ExpressionValueType valueTypeExpr
                           ? _valueTypeService.GetDisplayString(valueTypeExpr, actionProperty, Context.Document)
                           : Array.Empty<string>();
        }
    }
}
