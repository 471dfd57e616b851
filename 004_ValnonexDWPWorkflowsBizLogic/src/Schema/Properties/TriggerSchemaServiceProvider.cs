/*
 * Chooses the schema service that resolves entity names for a trigger property, creating a new
 * service instance on each call.
 */
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.Hosting.Contracts;

using FlowActionPropertyInfo = Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.FlowActionPropertyInfo;

namespace Valnonex.DWP.Workflows.BizLogic.Schema.Properties
{
    public class TriggerSchemaServiceProvider : ITriggerSchemaServiceProvider
    {
        private IDependencyResolver _dependencyResolver;

        public TriggerSchemaServiceProvider(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public ITriggerSchemaService GetSchemaService(FlowActionItemBase action, FlowActionPropertyInfo property)
        {
            // Only a property whose TechnicalName is exactly "ObjectContexts" gets the record
            // created/updated service, which needs the resolver. Every other property gets
            // DefaultPropertiesSchemaService.
            if (property.TechnicalName == "ObjectContexts")
            {
                return new RecordCreatedUpdatedObjectContextSchemaService(_dependencyResolver);
            }

            return new DefaultPropertiesSchemaService();
        }
    }
}
