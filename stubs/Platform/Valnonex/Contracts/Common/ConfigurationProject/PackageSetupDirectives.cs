// Stand-in for the application platform: how a configuration package is installed.
namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class PackageSetupDirectives
    {
        public bool MaintenanceMode { get; set; }
        public bool RestartM42WindowsServices { get; set; }
        public bool RecycleWebApplication { get; set; }
        public SetupDirectiveScriptInfo[] Scripts { get; set; }
    }
}
