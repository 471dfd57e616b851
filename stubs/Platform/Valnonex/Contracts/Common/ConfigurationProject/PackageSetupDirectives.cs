// Stand-in for the application platform: how a configuration package is installed.
namespace Valnonex.Contracts.Common.ConfigurationProject
{
    public class PackageSetupDirectives
    {
        public bool MaintenanceMode { get; set; }
        public bool RestartM42WindowsServices { get; set; }
        public bool RecycleWebApplication { get; set; }
        public SetupDirectiveScriptInfo[] Scripts { get; set; }
        /// <summary>SQL script files run after installation / before uninstallation (comma-separated names).</summary>
        public string InstallationSQLFiles { get; set; }
        public string UninstallationSQLFiles { get; set; }
        /// <summary>PowerShell script files run after installation / before uninstallation (comma-separated names).</summary>
        public string InstallationPSFiles { get; set; }
        public string UninstallationPSFiles { get; set; }
    }
}
