/*
 * Shows the display text of an enumeration value chosen for an action property. A static value is
 * parsed as an integer and matched against the enumeration named by the configured Dd, or else by
 * the value type's first entity name. A dynamic value goes to the display value calculator with
 * the context document. Anything unresolved gives an empty string.
 */
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.Pandora.Contracts;
using WorkflowBuilder.Custom.Configurations.Editors;


namespace  Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionEnumPickerEditor : FlowActionPropertyEditorBase<EnumEditorConfiguration>
	{
		private readonly IEntityDataService _entityDataService;
		private readonly IDisplayValueCalculatorService _displayValueCalculator;

		public FlowActionEnumPickerEditor(IEntityDataService entityDataService, IDisplayValueCalculatorService displayValueCalculator)
		{
			_entityDataService = entityDataService;
			_displayValueCalculator = displayValueCalculator;
		}

		static FlowActionEnumPickerEditor() => Names[typeof(FlowActionEnumPickerEditor)] = "wfdesigner-action-editor-enum";

		public override object GetDisplayValue(ValuePlaceholder valuePlaceholder,
											   FlowActionPropertyInfo actionProperty,
											   FlowActionItemBase documentAction)
		{
			switch (valuePlaceholder.ToValueType())
			{
				case StaticObjectValueType staticObject:
					// The entity name is used only when the configured Dd is null. A configured
					// empty string is kept, so it returns "" below.
					var relation = Configuration?.Dd ?? staticObject.EntityNames.FirstOrDefault();
					if (relation.IsNullOrEmpty())
						return "";

					if (!int.TryParse(staticObject.Value?.ToString(), out var parsedValue))
						return "";

					// Matches on the numeric value: a stored "3" finds the entry whose Value is 3.
					// No match gives "".
					return _entityDataService.GetEnumeration(relation).Values.FirstOrDefault(s => s.Value == parsedValue)?.DisplayString ?? "";
				case DynamicObjectValueType dynamicObject:
					return _displayValueCalculator.GetDisplayValue(Context.Document, dynamicObject, actionProperty);
				default:
					return "";
			}
		}
	}
}
