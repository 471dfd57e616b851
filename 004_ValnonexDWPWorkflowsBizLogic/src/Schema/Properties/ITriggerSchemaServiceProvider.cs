/*
 * Declares a provider that chooses the trigger schema service to use for a given action and
 * property.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Schema.Properties
{
    public interface ITriggerSchemaServiceProvider
    {
        ITriggerSchemaService GetSchemaService(FlowActionItemBase action, FlowActionPropertyInfo property);
    }
}
