/*
 * Builds an ObjectAttributeObjectReference argument from a dynamic variable: it resolves the
 * entity the variable refers to, gets an ASQL expression for reading the value from the schema
 * expression service, and attaches a schema descriptor when that expression yields a Guid.
 * Transform first asks GetVariableContext to find an action that consumes the variable as an
 * output, and runs a callback against that action's property to build the expression. When no such
 * action gives a value, it falls back to the variable's own entity and relation path.
 * GetTargetClassName supplies a class name only for properties configured to transform to a
 * fragment id.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Schema.Asql;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Variables;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers
{
    public class ObjectAttributeObjectReferenceTransformer : AbstractValueTransformer<ObjectAttributeObjectReference>
    {
        private readonly IFlowActionService actionService;
        private readonly ISchemaExpressionService schemaExpressionService;
        private readonly ISchemaService schemaService;

        public ObjectAttributeObjectReferenceTransformer(
            IFlowActionService actionService,
            ISchemaExpressionService schemaExpressionService,
            ISchemaService schemaService)
        {
            this.actionService = actionService;
            this.schemaExpressionService = schemaExpressionService;
            this.schemaService = schemaService;
        }

        public override ObjectAttributeObjectReference Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null)
        {
            // Any value type that is not a DynamicVariableValueType produces no reference at all.
            if (!(valueType is DynamicVariableValueType variableValueType))
            {
                return null;
            }

            var (entityName, flowActionPropertyInfo) = actionService.GetEntityName(Context.Document, actionId, variableValueType, propertyInfo);
            // Without property info, the expression is requested as a String.
            var dataType = propertyInfo?.DataType ?? ParameterDataType.String;
            // GetVariableContext invokes this callback with the consuming action's variable and
            // property. An explicit EntityName on the transformed property takes precedence over
            // the entity resolved from the consuming action. The service receives targetEntityName
            // by ref, so it may rewrite the name before it is used.
            Func<DynamicVariableValueType, FlowActionPropertyInfo, IAsqlExpression> getResult = (variable, targetProperty) =>
            {
                var targetEntityName = string.IsNullOrEmpty(propertyInfo?.EntityName)
                    ? actionService.GetEntityName(Context.Document, actionId, variable, targetProperty).entityName
                    : propertyInfo.EntityName;
                return schemaExpressionService.GetExpression(
                    ref targetEntityName,
                    variable.RelationIds,
                    targetProperty?.Editor == FlowActionPropertyEditorType.DynamicAttribute,
                    dataType,
                    GetTargetClassName(targetProperty));
            };
            var (action, property) = GetVariableContext(variableValueType.Variable, getResult);
            // This covers two cases: no consuming action was found, or its expression has no
            // value. The expression is then rebuilt from the variable's own entity and relation
            // ids, with no target class name.
            if (action?.Value == null)
            {
                action = schemaExpressionService.GetExpression(ref entityName, variableValueType.RelationIds, flowActionPropertyInfo.Editor == FlowActionPropertyEditorType.DynamicAttribute, dataType, null);
            }

            // The class name has this precedence: the property's EntityName, then the ClassName of
            // the last item of a DynamicObjectValueType, then the resolved entity name. For
            // example, with no propertyInfo and items [A, B], the class is "B".
            var classValueType = propertyInfo?.EntityName ??
                                 (variableValueType as DynamicObjectValueType)?.Items?.LastOrDefault()?.ClassName ??
                                 entityName;
            var argument = new ObjectAttributeObjectReference
            {
                Expression = action?.Value,
                ResultType = action?.Type,
                ResultVariableName = variableValueType.Variable,
                ResultSchemaObject = action?.Type == typeof(Guid) ? GetSchemaDescriptor(GetTargetClassName(property) ?? classValueType) : null
            };
            return argument;
        }

        /// <summary>
        /// Returns null for a null property, for missing configuration, or for a
        /// TransformToFragmentId that is false or null.
        /// </summary>
        private static string GetTargetClassName(FlowActionPropertyInfo property)
        {
            return property?.EditorConfiguration?.TransformToFragmentId == true
                ? property.EntityName
                : null;
        }

        /// <summary>
        /// The class's IsTypeClass flag decides whether the descriptor is marked as a Type or a
        /// Class.
        /// </summary>
        private SchemaObjectDescriptor GetSchemaDescriptor(string schemaObjectName)
        {
            var schemaObject = schemaService.GetClassByName(schemaObjectName);
            return new SchemaObjectDescriptor
            {
                ObjectId = schemaObject.ID,
                SchemaObjectName = schemaObjectName,
                SchemaObjectType = schemaObject.IsTypeClass ? SchemaObjectType.Type : SchemaObjectType.Class
            };
        }

        /// <summary>
        /// Looks up the named output variable and walks the actions listed in its UsedByActions,
        /// which pairs an action key with a property name. Only the first action that exists and
        /// has that property decides the result. Each of these returns (default, null): a null
        /// callback, an unknown variable, no such action, or the variable not appearing in that
        /// property.
        /// </summary>
        private (T, FlowActionPropertyInfo) GetVariableContext<T>(string variableName, Func<DynamicVariableValueType, FlowActionPropertyInfo, T> getResult, bool multi = false)
        {
            if (getResult == null)
            {
                return (default, null);
            }

            // Variable names are matched case-sensitively.
            var variable = Context.OutputVariables.FirstOrDefault(v =>
                string.Equals(v.Variable.Name, variableName, StringComparison.Ordinal));
            if (variable == null)
            {
                return (default, null);
            }

            foreach (var usedByAction in variable.UsedByActions)
            {
                var action = Context.Document.GetAction(usedByAction.Key);
                if (action?.ContainsProperty(usedByAction.Value) != true)
                {
                    continue;
                }

                // When multi is true, finding any valid consuming action ends the search with an
                // empty result.
                if (multi)
                {
                    return (default, null);
                }

                // Flattens every variable referenced by the property's value types and picks the
                // first one with the same name. The Cast throws if a value type does not implement
                // IVariableTypeGetter.
                var valueType = action[usedByAction.Value].ToValueTypes()
                    .Cast<IVariableTypeGetter>()
                    .SelectMany(v => v.GetVariables())
                    .FirstOrDefault(v => v.Variable == variable.Variable.Name);
                // Later consuming actions are not tried once the first valid one lacks the
                // variable.
                if (valueType == null)
                {
                    return (default, null);
                }

                var propertyInfo = actionService.GetActionProperty(action.Name, usedByAction.Value);
                return (getResult(valueType, propertyInfo), propertyInfo);
            }

            return (default, null);
        }
    }
}
