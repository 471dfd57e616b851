/*
 * Produces display text for properties using the "Common" editor. An expression value type is
 * rendered by the value type service against the context document. Anything else, including a
 * placeholder that fails to convert, gives an empty string array.
 */
using System;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Services;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionPropertyCommonEditor : FlowActionPropertyEditorBase<FlowActionCommonEditorConfiguration>
	{
		protected readonly IValueTypeService ValueTypeService;

		public FlowActionPropertyCommonEditor(IValueTypeService valueTypeService) => ValueTypeService = valueTypeService;

		static FlowActionPropertyCommonEditor() => Names[typeof(FlowActionPropertyCommonEditor)] = "Common"; 

		public override object GetDisplayValue(ValuePlaceholder valuePlaceholder,
                                               FlowActionPropertyInfo actionProperty,
                                               FlowActionItemBase documentAction)
		{
			IValueType valueType;
			// Any exception from the conversion is caught here, so a malformed placeholder shows
			// as empty instead of failing the caller. The Date and Numeric editors convert without
			// this guard.
			try
			{
				valueType = valuePlaceholder.ToValueType();
			}
			catch
			{
				return Array.Empty<string>();
			}

			return valueType is ExpressionValueType valueTypeExpr ? ValueTypeService.GetDisplayString(valueTypeExpr, actionProperty, Context.Document) : Array.Empty<string>();
        }
	}
}
