/*
 * Turns a value type into an ObjectExpression: a where-clause template of the form "<column> =
 * @ExpressionObjectID" with a single parameter bound to an argument placeholder. Transform
 * resolves the entity name and its schema class id. A local function chosen by the value type's
 * kind then sets both the captured columnName and the inherited Argument, and the expression is
 * built from them afterwards. So the switch must run before the build step, and a null Argument at
 * that point yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers
{
    public class ObjectExpressionTransformer : AbstractValueTransformer<ObjectExpression>
    {
        private readonly IFlowActionService flowActionService;
        private readonly ISchemaService schemaService;
        private readonly ISchemaAttributeService schemaAttributeService;

        private const string ParameterName = "ExpressionObjectID";

        public ObjectExpressionTransformer(IFlowActionService flowActionService,
            ISchemaService schemaService, ISchemaAttributeService schemaAttributeService)
        {
            this.flowActionService = flowActionService;
            this.schemaService = schemaService;
            this.schemaAttributeService = schemaAttributeService;
        }

        public override ObjectExpression Transform(IValueType valueType, ActivityPropertyInfo propertyInfo,
            string actionId = null)
        {
            var entityName = flowActionService.GetEntityName(Context.Document, actionId, valueType, propertyInfo).entityName;
            // An entity with no matching schema class gets Guid.Empty as its id.
            var schemaEntityId = schemaService.GetClassByName(entityName)?.ID ?? Guid.Empty;

            // Captured and assigned by the local functions. If no case matches, it stays null and
            // the template becomes " = @ExpressionObjectID".
            string columnName = null;

            switch (valueType)
            {
                case StaticObjectValueType staticObjectValueType:
                {
                    TransformStaticObjectValueType(staticObjectValueType);
                    break;
                }
                case DynamicVariableValueType variableValueType:
                {
                    TransformDynamicVariableValueType(variableValueType);
                    break;
                }
                case DynamicObjectValueType dynamicObjectValueType:
                {
                    TransformDynamicObjectValueType(dynamicObjectValueType);
                    break;
                }
            }

            if (Argument != null)
            {
                // For example, a static Guid for entity "Person" that is not an attribute type
                // gives "RelatedPerson.[ID] = @ExpressionObjectID".
                var expression = new ObjectExpression
                {
                    SchemaEntityId = schemaEntityId,
                    ParametersPrefix = "WhereExpression",
                    ExpressionTemplate = $"{columnName} = @{ParameterName}",
                    Parameters = new List<ObjectExpressionParameter>(1)
                    {
                        new ObjectExpressionParameter
                        {
                            // The parameter is marked as an expression, so VariableName holds the
                            // placeholder's value. That value is either a variable name or a `new
                            // Guid("...")` construction text.
                            IsExpression = true,
                            Name = ParameterName,
                            TypeName = Argument?.Type?.ToString(),
                            VariableName = Argument?.Value.ToString(),
                            VariableType = Argument?.Type,
                        }
                    }
                };
                return expression;
            }

            return null;

            // The column depends on entityName. If it names an attribute type, the main class's
            // Expression-ObjectID column is used; otherwise the related entity's ID column is
            // used.
            void TransformStaticObjectValueType(StaticObjectValueType staticObjectValueType)
            {
                var entityExpressionClass = Array.Find(schemaAttributeService.GetTypes(), t => t.Name == entityName);
                columnName = entityExpressionClass == null ? $"Related{entityName}.[ID]" : $"Related{entityExpressionClass.MainClassName}.[Expression-ObjectID]";

                // A literal Guid becomes code text that constructs that Guid. Its key is prefixed
                // with the property's technical name, so propertyInfo must not be null here.
                if (Guid.TryParse(staticObjectValueType.Value.ToString(), out _))
                {
                    Argument = new ArgumentPlaceholder
                    {
                        Type = typeof(Guid),
                        Key = propertyInfo.TechnicalName + ParameterName,
                        Value = string.Format("new Guid(\"{0}\")", staticObjectValueType.Value)
                    };
                }
                else
                {
                    // Otherwise the value is parsed as variable references. Each iteration
                    // overwrites Argument, so the last reference wins. If there are no references,
                    // Argument is not assigned here.
                    foreach (var variableValueType in staticObjectValueType.Value.ToValueTypes<DynamicVariableValueType>())
                    {
                        Argument = new ArgumentPlaceholder
                        {
                            Type = variableValueType.VariableType ?? typeof(Guid),
                            Key = propertyInfo.TechnicalName + ParameterName,
                            Value = variableValueType.Variable
                        };
                    }
                }
            }

            // The main class comes from the entity's attribute type, or else from the type named
            // by the first base CI. If neither matches, the column is
            // "Related.[Expression-ObjectID]". The key equals the ParametersPrefix followed by
            // ParameterName.
            void TransformDynamicVariableValueType(DynamicVariableValueType variableValueType)
            {
                var types = schemaAttributeService.GetTypes();
                var entityType = Array.Find(types, t => t.Name == entityName);
                var mainClassName = entityType?.MainClassName ?? Array.Find(types, t => t.Name ==
                                         variableValueType.BaseCIs.FirstOrDefault())?.MainClassName;
                columnName = $"Related{mainClassName}.[Expression-ObjectID]";
                Argument = new ArgumentPlaceholder
                {
                    Type = variableValueType.VariableType,
                    Key = "WhereExpressionExpressionObjectID",
                    Value = variableValueType.Variable
                };
            }

            // The node is the action with the given id, or the trigger if there is none. Only a
            // trigger node yields an argument, and its value is the item's BaseId. Any other node
            // makes the initializer throw NotImplementedException.
            void TransformDynamicObjectValueType(DynamicObjectValueType dynamicObjectValueType)
            {
                columnName = "[Expression-ObjectID]";
                FlowActionItemBase node = Context.Document.GetAction(dynamicObjectValueType.ActionId) ??
                                          Context.Document.Trigger;
                Argument = new ArgumentPlaceholder()
                {
                    Type = typeof(Guid),
                    Key = ParameterName,
                    Value = node is FlowTriggerItem
                        ? (object)dynamicObjectValueType.BaseId
                        : throw new NotImplementedException(
                            "ObjectExpressionTransformer: DynamicObjectValueType implemented only for trigger so far")
                };
            }
        }
    }
}
