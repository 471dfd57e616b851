/*
 * Reports the entity a trigger property points at: the first entity name listed on the value type
 * (null when there are none), paired with the property's IsCi flag; the referenced action is
 * ignored.
 */
using System.Linq;
using Valnonex.Common;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;


namespace Valnonex.DWP.Workflows.BizLogic.Schema.Properties
{
	public class DefaultPropertiesSchemaService : ITriggerSchemaService
	{
		public (string entityName, bool isCi) GetPropertyEntityName(FlowActionPropertyInfo property, FlowActionItemBase referencedAction, IValueType valueType)
		{
			return ((valueType.EntityNames.FirstOrDefault(), property.IsCi));
		}
	}
}
