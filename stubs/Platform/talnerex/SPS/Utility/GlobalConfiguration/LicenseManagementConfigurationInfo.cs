// Stand-in for the application platform: licence management settings of the global configuration.
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class LicenseManagementConfigurationInfo : ConfigurationSection
    {
        /// <summary>Days after the last use when a SaaS application usage is removed (setting SaaSApplicationUsageExpirationDays).</summary>
        public int SaaSApplicationUsageExpirationDays { get; private set; }

        /// <summary>Whether software is synchronised with its catalogue template (setting EnableLISSynchronization).</summary>
        public bool EnableLISSynchronization { get; private set; }

        public override void Reload()
        {
            SaaSApplicationUsageExpirationDays = Number("SaaSApplicationUsageExpirationDays", 90);
            EnableLISSynchronization = Flag("EnableLISSynchronization");
        }
    }
}
