/*
 * Produces the display text of an object reference chosen for an action property. A static value
 * holds an object id. Without a configured Dd, the class can come from another property named by
 * TakeCiFromProperty, and an entity fragment supplies the text. Otherwise a display expression is
 * evaluated by a database query on Dd. A dynamic value goes to the display value calculator, and
 * other value types give a fixed error text.
 */
using System;
using System.Linq;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace  Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionPropertyObjectEditor : FlowActionPropertyEditorBase<ObjectEditorConfiguration>
	{
		private readonly ISchemaService _schemaService;
		private readonly IDbProvider _dbProvider;
		private readonly IEntityDataService _entityDataService;
		private readonly IDisplayValueCalculatorService _displayValueCalculator;

		public FlowActionPropertyObjectEditor(ISchemaService schemaService,
			IDbProvider dbProvider,IEntityDataService entityDataService,
			IDisplayValueCalculatorService displayValueCalculator)
		{
			_schemaService = schemaService;
			_dbProvider = dbProvider;
			_entityDataService = entityDataService;
			_displayValueCalculator = displayValueCalculator;
		}

		static FlowActionPropertyObjectEditor() => Names[typeof(FlowActionPropertyObjectEditor)] = "wfdesigner-action-editor-objects";

		public override object GetDisplayValue(ValuePlaceholder valuePlaceholder,
                                               FlowActionPropertyInfo actionProperty,
                                               FlowActionItemBase documentAction)
        {
            switch (valuePlaceholder.ToValueType())
			{
				case StaticObjectValueType staticObject:
				{
					// Applies only when the configured Dd is empty and TakeCiFromProperty names a
					// property. The id is then looked up as an object id.
					if ((Configuration?.Dd).IsNullOrEmpty() && !actionProperty.TakeCiFromProperty.IsNullOrEmpty())
					{
						var name = "";
						ObjectTypeInfo type = null;

					    // Each step must succeed in order: the action holds the named property,
					    // its value parses to a value type with an entity name, and the schema
					    // knows that type. Otherwise name stays empty.
					    if (documentAction.TryGetValue(actionProperty.TakeCiFromProperty, out var relationValue) &&
					        relationValue.ToString().ToValuePlaceholder().ToValueType().EntityNames.FirstOrDefault() is { } dd &&
					        (type = _schemaService.GetTypeByName(dd)) != null)
                        {
					        name = _entityDataService.GetEntityFragments(
					            new EntityFragmentRequest
					            {
					                EntityClass = type.MainClassName,
					                Ids = new[] { new Guid(staticObject.Value.ToString()) },
					                UseObjectId = true
					            })?.Fragments?.FirstOrDefault()?.DisplayString;
					    }

					    return name.IsNullOrEmpty() ? "No Display Expression" : name;
					}
					// A configured DisplayExpression wins. Without it, the schema's display
					// expression for Dd is used, and with neither the expression is null.
					var expression = (Configuration?.DisplayExpression).IsNullOrEmpty()
						? ((Configuration?.Dd).IsNullOrEmpty() ? null : _schemaService.GetClassDisplayExpression(Configuration.Dd))
						: Configuration.DisplayExpression;

					if (expression.IsNullOrEmpty() || !Guid.TryParse(staticObject.Value.ToString(), out var instance))
						return "No Display Expression";

					// CI properties match on the object id column, others on ID. For example, the
					// filter reads ID='<guid>' with the parsed Guid in its default hyphenated
					// form.
					var idColumn = actionProperty.IsCi ? "[Expression-ObjectID]" : "ID";
					var whereexpression = string.Format("{0}='{1}'", idColumn, instance);
					var data = _dbProvider.GetUnsecureData(Configuration.Dd,
					                                       $"{expression} as DisplayString, {idColumn} as ID",
					                                       whereexpression,
					                                       r => new
					                                       {
					                                           ID = r.GetField<Guid>("ID"),
					                                           DisplayString = r.GetField<string>("DisplayString")
					                                       })
					                       .ToDictionary(s => s.ID, s => s.DisplayString);
					// No row gives a default pair whose Value is null, which becomes an empty
					// string.
					var result = data.FirstOrDefault();
					return result.Value ?? "";

				}
				case DynamicObjectValueType dynamicObject:
					return _displayValueCalculator.GetDisplayValue(Context.Document, dynamicObject, actionProperty);
				default:
					return "Incorrect Value Type";
			}
		}
	}
}
