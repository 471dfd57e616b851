// Stand-in for the application platform: the record of the global configuration object (type SPSGlobalConfigurationType).
using Valnonex.CommonDbRecords.Contracts.GlobalConfiguration;
using Valnonex.Persistence.Contracts;

namespace Valnonex.CommonDbRecords.Contracts
{
    public class GlobalConfigurationRecord : DbRecord
    {
        public const string TypeName = "SPSGlobalConfigurationType";

        public ServiceDeskConfigurationFragment ServiceDesk => Adapter.GetFragment<ServiceDeskConfigurationFragment>();

        public DbMultiFragment<MailBoxFragment> MailBoxes => Adapter.GetMultiFragment<MailBoxFragment>();
    }
}
