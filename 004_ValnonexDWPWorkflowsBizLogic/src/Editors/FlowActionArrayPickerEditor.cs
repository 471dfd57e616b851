/*
 * Supplies the display value for an action property whose editor is filed under "ArrayPicker". It
 * converts the stored placeholder to a value type. When that is an expression, the value type
 * service returns display titles resolved against the document in the editor's context. Any other
 * value type yields an empty string array.
 */
using System;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionArrayPickerEditor : FlowActionPropertyEditorBase<FlowActionCommonEditorConfiguration>
	{
		protected readonly IValueTypeService ValueTypeService;

		public FlowActionArrayPickerEditor(IValueTypeService valueTypeService) => ValueTypeService = valueTypeService;

		/// <summary>
		/// The static constructor files the name under this editor's own type in the base class.
		/// </summary>
		static FlowActionArrayPickerEditor() => Names[typeof(FlowActionArrayPickerEditor)] = "ArrayPicker";

		public override object GetDisplayValue(ValuePlaceholder valuePlaceholder,
                                               FlowActionPropertyInfo actionProperty,
                                               FlowActionItemBase documentAction)
		{
			// The as-cast leaves null for every non-expression value type, and null selects the
			// empty array below. Context is set only by InitContext, so this needs an editor
			// obtained through it.
			var valueType = valuePlaceholder.ToValueType() as ExpressionValueType;
			return valueType is not null ? ValueTypeService.GetDisplayPropertyTitle(valueType, actionProperty, Context.Document) : Array.Empty<string>();
		}
	}
}
