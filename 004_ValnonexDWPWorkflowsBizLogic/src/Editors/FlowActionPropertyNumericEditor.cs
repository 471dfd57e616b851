/*
 * Produces display text for properties using the "Numeric" editor. It follows the same rule as the
 * Date editor: only expression value types are rendered, through the value type service and the
 * context document. Everything else returns an empty string array.
 */
using System;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace  Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionPropertyNumericEditor : FlowActionPropertyEditorBase<FlowActionCommonEditorConfiguration>
	{
        protected readonly IValueTypeService ValueTypeService;

		public FlowActionPropertyNumericEditor(IValueTypeService valueTypeService) => ValueTypeService = valueTypeService;

		static FlowActionPropertyNumericEditor() => Names[typeof(FlowActionPropertyNumericEditor)] = "Numeric";

        
        public override object GetDisplayValue(ValuePlaceholder valuePlaceholder,
            FlowActionPropertyInfo actionProperty,
            FlowActionItemBase documentAction)
        {
            // An unconvertible placeholder throws out of this method rather than falling back to
            // the empty array.
            return valuePlaceholder.ToValueType() is ExpressionValueType valueTypeExpr
                           ? ValueTypeService.GetDisplayString(valueTypeExpr, actionProperty, Context.Document)
                           : Array.Empty<string>();
        }
    }
}
