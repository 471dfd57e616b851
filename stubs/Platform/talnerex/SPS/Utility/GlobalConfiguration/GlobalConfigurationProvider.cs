// Stand-in for the application platform: the global configuration sections, read from the settings (Stubs.StubSettings).
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    /// <summary>
    /// The sections are built from the settings on first use; ReloadSettings (or a section's
    /// Reload) reads the settings again.
    /// </summary>
    public class GlobalConfigurationProvider
    {
        public static GlobalConfigurationProvider Instance { get; } = new GlobalConfigurationProvider();

        private GlobalConfigurationProvider()
        {
            ReloadSettings();
        }

        public GlobalConfigurationInfo GlobalConfiguration { get; private set; }
        public FrontEndConfigurationInfo FrontEndConfiguration { get; private set; }
        public SecurityConfigurationInfo SecurityConfiguration { get; private set; }
        public M42AccountsConfigurationInfo M42AccountsConfiguration { get; private set; }
        public WorkflowEngineConfigurationInfo WorkflowEngineConfiguration { get; private set; }
        public ServiceDeskConfigurationInfo ServiceDeskConfiguration { get; private set; }
        public ServiceDeskTimeTrackingConfigurationAttributes ServiceDeskTimeTrackingConfiguration { get; private set; }
        public LicenseManagementConfigurationInfo LicenseManagementConfiguration { get; private set; }
        public AssetManagementConfigurationInfo AssetManagementConfiguration { get; private set; }

        public void ReloadSettings()
        {
            GlobalConfiguration = new GlobalConfigurationInfo();
            FrontEndConfiguration = new FrontEndConfigurationInfo();
            SecurityConfiguration = new SecurityConfigurationInfo();
            M42AccountsConfiguration = new M42AccountsConfigurationInfo();
            WorkflowEngineConfiguration = new WorkflowEngineConfigurationInfo();
            ServiceDeskConfiguration = new ServiceDeskConfigurationInfo();
            ServiceDeskTimeTrackingConfiguration = new ServiceDeskTimeTrackingConfigurationAttributes();
            LicenseManagementConfiguration = new LicenseManagementConfigurationInfo();
            AssetManagementConfiguration = new AssetManagementConfigurationInfo();
        }
    }
}
