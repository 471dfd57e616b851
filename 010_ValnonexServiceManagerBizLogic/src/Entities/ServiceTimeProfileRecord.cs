/*
 * Record whose working-time entries are read as a multi-fragment of SLMConfigClassBase rows
 * through the adapter.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
	public class ServiceTimeProfileRecord : DbRecord
    {
        public const string TypeName = "SVMServiceTimeProfileType";

        public virtual DbMultiFragment<WorkingTimeConfigFragment> WorkingTimes => Adapter.GetMultiFragment<WorkingTimeConfigFragment>();
    }
}
