/*
 * Works out which schema entity a trigger property refers to, and whether it is a CI, for the
 * record created or updated object context. GetPropertyEntityName takes candidate entity names
 * from another input of the referenced action or from the property's own value. It then narrows
 * them with the flow action service and the schema service resolved in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

using FlowActionPropertyInfo = Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.FlowActionPropertyInfo;

namespace Valnonex.DWP.Workflows.BizLogic.Schema.Properties
{
    public class RecordCreatedUpdatedObjectContextSchemaService : ITriggerSchemaService
    {
        private readonly ISchemaService _schemaService;
        private readonly IFlowActionService _flowActionService;

        public RecordCreatedUpdatedObjectContextSchemaService(IDependencyResolver dependencyResolver)
        {
            _schemaService = dependencyResolver.Get<ISchemaService>();
            _flowActionService = dependencyResolver.Get<IFlowActionService>();
        }

        public (string entityName, bool isCi) GetPropertyEntityName(FlowActionPropertyInfo property, FlowActionItemBase referencedAction, IValueType propertyValue)
        {
            List<string> schemaItems;

            if (!property.TakeCiFromProperty.IsNullOrEmpty())
            {
                var inputValue = referencedAction.Inputs[property.TakeCiFromProperty];
                schemaItems = inputValue.ToValueTypes().SelectMany(s => s.EntityNames).ToList();
            }
            else
            {
                schemaItems = propertyValue.EntityNames;
            }

            // With no candidates, the first name in propertyValue is returned (null if it has
            // none), paired with the property's own IsCi flag.
            if (schemaItems.Count == 0)
            {
                return (propertyValue.EntityNames.FirstOrDefault(), property.IsCi);
            }

            var isFromCi = schemaItems.Count == 1 && !_flowActionService.IsEntityCi(schemaItems[0]);

            if (isFromCi)
            {
                return (schemaItems[0], false);
            }

            var parents = schemaItems.Select(s => _schemaService.GetTypeByName(s)).ToList();
            // The parent is the looked-up type whose InternalName equals the first candidate, and
            // First throws if none matches. For candidates ["A","B"] the result is (MainClassName
            // of A's type, false); for a single CI name ["A"] it is ("A", true).
            var parent = parents.First(s => s.InternalName == schemaItems[0]);

            return (schemaItems.Count > 1 ? parent.MainClassName : schemaItems[0], schemaItems.Count == 1);
        }
    }
}
