// Stand-in for the application platform: account sign-on settings of the global configuration.
namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class M42AccountSettings
    {
        public bool EnableSso { get; set; }
        public string SsoClientId { get; set; }
        public string SsoScope { get; set; }
        public string SsoClientSecret { get; set; }
    }
}
