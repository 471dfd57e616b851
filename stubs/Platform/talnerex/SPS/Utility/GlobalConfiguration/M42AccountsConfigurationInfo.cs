// Stand-in for the application platform: account sign-on settings of the global configuration.
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class M42AccountsConfigurationInfo : ConfigurationSection
    {
        public bool SsoEnabled { get; private set; }
        public string SsoClientId { get; private set; }
        public string SsoScope { get; private set; }
        public string SsoClientSecret { get; private set; }

        public override void Reload()
        {
            SsoEnabled = Flag("SsoEnabled");
            SsoClientId = Text("SsoClientId", string.Empty);
            SsoScope = Text("SsoScope", string.Empty);
            SsoClientSecret = Text("SsoClientSecret", string.Empty);
        }
    }
}
