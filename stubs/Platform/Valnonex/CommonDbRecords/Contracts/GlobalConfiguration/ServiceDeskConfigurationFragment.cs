// Stand-in for the application platform: the service desk settings class of the global configuration (SPSGlobalConfigurationClassServiceDesk).
using Valnonex.Persistence.Contracts;

namespace Valnonex.CommonDbRecords.Contracts.GlobalConfiguration
{
    public class ServiceDeskConfigurationFragment : DbFragment
    {
        public ServiceDeskConfigurationFragment() : base("SPSGlobalConfigurationClassServiceDesk")
        {
        }

        public bool EnableWorkspaces
        {
            get => Adapter.GetValue<bool?>("EnableWorkspaces") ?? false;
            set => Adapter.SetValue("EnableWorkspaces", value);
        }
    }
}
