using System;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    /// <summary>
    /// Builds a reference whose base object is found by evaluating a schema expression against the
    /// entity of another flow action, and whose result is the property's own entity.
    /// </summary>
    public class DynamicObjectReferenceTransformer : ReferenceTransformerBase<DynamicObjectReference, DynamicObjectValueType, ObjectEditorConfiguration>
    {
        private readonly ISchemaService _schemaService;
        private readonly ISchemaExpressionService _schemaExpressionService;
        private readonly IFlowActionService _flowActionService;

        public DynamicObjectReferenceTransformer(ISchemaService schemaService, ISchemaExpressionService schemaExpressionService, IFlowActionService flowActionService)
        {
            _schemaService = schemaService;
            _schemaExpressionService = schemaExpressionService;
            _flowActionService = flowActionService;
        }

        protected override DynamicObjectReference TransformToObjectReference(DynamicObjectValueType valueType, ActivityPropertyInfo propertyInfo, ObjectEditorConfiguration editorConfiguration, string actionId)
        {
            // The result object carries no id; only its name and kind are known here. A Class data
            // type maps to Class and everything else to Type.
            var resultSchemaObject = new SchemaObjectDescriptor
            {
                ObjectId = Guid.Empty,
                SchemaObjectName = propertyInfo.EntityName,
                SchemaObjectType = propertyInfo.DataType == ParameterDataType.Class
                    ? SchemaObjectType.Class
                    : SchemaObjectType.Type
            };

            // entityName comes from the referenced action, not from propertyInfo, so the base
            // object can differ from the result object.
            var (entityName, flowActionPropertyInfo) = _flowActionService.GetEntityName(Context.Document, valueType.ActionId, valueType, propertyInfo);
            
            // entityName is passed by ref and may be rewritten while the expression is validated,
            // so the CI check below is made on the value after that rewrite.
            var validExpression = _schemaExpressionService.GetValidExpression(ref entityName, propertyInfo.EntityName, valueType, propertyInfo.Editor == FlowActionPropertyEditorType.ReferenceList);

            bool isCi = _flowActionService.IsEntityCi(entityName);

            // The CI check and the id lookup use the possibly rewritten entityName, while the name
            // shown is the one from the referenced action's property info.
            var baseSchemaObject = new SchemaObjectDescriptor
            {
                ObjectId = isCi ? _schemaService.GetTypeIdByName(entityName) : _schemaService.GetClassIdFromName(entityName),
                SchemaObjectName = flowActionPropertyInfo.EntityName,
                SchemaObjectType = isCi ? SchemaObjectType.Type : SchemaObjectType.Class
            };

            return new DynamicObjectReference
            {
                BaseSchemaObject = baseSchemaObject,
                ResultSchemaObject = resultSchemaObject,
                BaseObjectExpression = validExpression
            };
        }
    }
}
