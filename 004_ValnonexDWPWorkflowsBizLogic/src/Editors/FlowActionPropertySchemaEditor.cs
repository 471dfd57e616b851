/*
 * Turns a schema-typed flow action property value into the text shown in the workflow designer.
 * GetDisplayValue converts the placeholder to a value type, and ComputeDisplayValueForValueType
 * resolves it. Expression trees recurse per element. Static values are looked up by name, first as
 * a configuration item and then as a data definition. Dynamic values go to the display value
 * calculator with the current document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{

    public class FlowActionPropertySchemaEditor : FlowActionPropertyEditorBase<FlowActionSchemaEditorConfiguration>
    {
        private readonly ISchemaService _schemaService;
        private readonly Contracts.Schema.ISchemaAttributeService _schemaAttributeService;
        private IDisplayValueCalculatorService _displayValueCalculator;

        public FlowActionPropertySchemaEditor(ISchemaService schemaService, Contracts.Schema.ISchemaAttributeService schemaAttributeService, IDisplayValueCalculatorService displayValueCalculator)
        {
            this._schemaService = schemaService;
            this._schemaAttributeService = schemaAttributeService;
            this._displayValueCalculator = displayValueCalculator;
        }

        /// <summary>
        /// Registers this type's designer editor name in the shared Names map when the type is
        /// first used.
        /// </summary>
        static FlowActionPropertySchemaEditor()
        {
            Names[typeof(FlowActionPropertySchemaEditor)] = "wfdesigner-action-editor-schema";
        }

        public override object GetDisplayValue(ValuePlaceholder valuePlaceholder, FlowActionPropertyInfo actionProperty, FlowActionItemBase documentAction)
        {
            Contracts.IValueType valueType = valuePlaceholder.ToValueType();
            return ComputeDisplayValueForValueType(valueType, actionProperty);
        }

        /// <summary>
        /// Returns an array for expression trees, a string for static values, the calculator's
        /// result for dynamic values, and null for any other value type.
        /// </summary>
        private object ComputeDisplayValueForValueType(Contracts.IValueType valueType, FlowActionPropertyInfo actionProperty)
        {
            switch (valueType)
            {
                case ExpressionTreeValueType multiValueTreeNode:
                    // Each child is resolved recursively, so nested trees yield nested arrays in
                    // the original order.
                    return multiValueTreeNode.Values.Select(s => ComputeDisplayValueForValueType(s, actionProperty)).ToArray();
                case StaticObjectValueType staticObjectValueType:
                    var allSchemaItems = _schemaAttributeService.GetItems();
                    // Starts empty, so when neither flag is set nothing counts as a duplicate and
                    // the plain display name is returned.
                    var items = new List<SchemaItem>();

                    if (Configuration?.ConfigurationItems == true)
                    {
                        items = allSchemaItems.Where(item => item.Type == SchemaItemType.ConfigurationItem).ToList();
                    }

                    if (Configuration?.DataDefinitions == true)
                    {
                        items.AddRange(allSchemaItems.Where(item => item.Type == SchemaItemType.DataDefinition));
                    }

                    var configurationItem = _schemaService.GetConfigurationItemByName(staticObjectValueType.Value.ToString());
                    var cultureName = configurationItem?.CurrentCultureDisplayName;
                    // A configuration item match takes precedence over a data definition with the
                    // same name.
                    if (!cultureName.IsNullOrEmpty())
                    {
                        // When more than one listed item shares the display name, the internal
                        // name is appended. For example, two items shown as "Laptop" give
                        // "Laptop(LaptopCI)" for the one named LaptopCI.
                        return items.Count(i => i.DisplayName == cultureName) > 1 ? cultureName + "(" + configurationItem?.Name + ")" : cultureName;
                    }

                    var dd = _schemaService.GetDataDefinitionByName(staticObjectValueType.Value.ToString());
                    if (dd != null && !dd.CurrentCultureDisplayName.IsNullOrEmpty())
                    {
                        return items.Count(i => i.DisplayName == dd.CurrentCultureDisplayName) > 1 ? dd.CurrentCultureDisplayName + "(" + dd.Name + ")" : dd.CurrentCultureDisplayName;
                    }
                    // Reached when neither lookup yields a non-empty display name.
                    return "Not Specified";
                case DynamicObjectValueType dynamicObjectValueType:
                    return _displayValueCalculator.GetDisplayValue(Context.Document, dynamicObjectValueType, actionProperty);
            }
            return null;
        }
    }

    /// <summary>
    /// Flags read by the schema editor to choose which schema item kinds are compared for duplicate
    /// display names.
    /// </summary>
    public class FlowActionSchemaEditorConfiguration : Contracts.Editors.IFlowActionEditorConfiguration
    {
        public bool ConfigurationItems { get; set; }

        public bool DataDefinitions { get; set; }
    }
}
