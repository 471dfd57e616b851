// Stand-in for the application platform: one mailbox of the global configuration (class SPSGlobalConfigurationClassMailBox).
using Valnonex.Persistence.Contracts;

namespace Valnonex.CommonDbRecords.Contracts.GlobalConfiguration
{
    public class MailBoxFragment : DbFragment
    {
        public MailBoxFragment() : base("SPSGlobalConfigurationClassMailBox")
        {
        }

        public int? Status
        {
            get => Adapter.GetValue<int?>("Status");
            set => Adapter.SetValue("Status", value);
        }

        public string LastErrorMessage
        {
            get => Adapter.GetValue<string>("LastErrorMessage");
            set => Adapter.SetValue("LastErrorMessage", value);
        }
    }
}
