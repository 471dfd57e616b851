/*
 * Declares a lookup that takes an action property, its referenced action and its value, and
 * returns an entity name with an isCi flag.
 */
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Schema.Properties
{
    public interface ITriggerSchemaService
    {
        (string entityName, bool isCi) GetPropertyEntityName(FlowActionPropertyInfo property, FlowActionItemBase referencedAction, IValueType propertyValue);
    }
}
