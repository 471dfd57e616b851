/*
 * Builds a reference to a workflow input variable and, when an entity name can be found, attaches
 * a schema descriptor for it. The entity name comes from the property itself or, failing that,
 * from the flow action service using Context's document and actionId, so InitContext must precede
 * Transform. CI entities resolve a type id and others a class id.
 */
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    public class VariableObjectReferenceTransformer : ReferenceTransformerBase<InputVariableObjectReference, DynamicVariableValueType, ObjectEditorConfiguration>
    {
        private readonly ISchemaService _schemaService;
        private readonly IFlowActionService _flowActionService;

        public VariableObjectReferenceTransformer(ISchemaService schemaService, IFlowActionService flowActionService)
        {
            _schemaService = schemaService;
            _flowActionService = flowActionService;
        }

        protected override InputVariableObjectReference TransformToObjectReference(DynamicVariableValueType valueType, ActivityPropertyInfo propertyInfo, ObjectEditorConfiguration editorConfiguration, string actionId)
        {
            // Argument is set even when the method later returns without a schema descriptor.
            Argument = valueType.ToArgument();

            // Expression prefers AssignVariable and falls back to Variable when it is null.
            var result = new InputVariableObjectReference
            {
                ArgumentKey = valueType.VariableProperty,
                Expression = valueType.AssignVariable ?? valueType.Variable,
                IsExpression = false,
                IsMultiple = false
            };

            var entityName = propertyInfo.EntityName ?? _flowActionService.GetEntityName(Context.Document, actionId, valueType, propertyInfo).Item1;
            
            // With no entity name, the reference is returned without ResultSchemaObject.
            if (entityName.IsNullOrEmpty())
            {
                return result;
            }

            // Example: if IsEntityCi returns true, the id comes from GetTypeIdByName and the kind
            // is Type; otherwise the id comes from GetClassIdFromName and the kind is Class.
            bool isCi = _flowActionService.IsEntityCi(entityName);

            var resultSchemaObject = new SchemaObjectDescriptor
            {
                ObjectId = isCi ? _schemaService.GetTypeIdByName(entityName) : _schemaService.GetClassIdFromName(entityName),
                SchemaObjectName = entityName, 
                SchemaObjectType = isCi ? SchemaObjectType.Type : SchemaObjectType.Class
            };

            result.ResultSchemaObject = resultSchemaObject;

            return result;
        }
    }
}
