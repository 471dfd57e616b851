// Stand-in for the application platform: the legacy licence-management engine: LicenseManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.License
{
    public class LicenseManager
    {
        public static LicenseManager Instance { get; } = new LicenseManager();

        public void StartPostProcessDeletedLicenses() => EngineCalls.Record("LicenseManager.StartPostProcessDeletedLicenses");

        public void SendSoftwareComplianceAlerts() => EngineCalls.Record("LicenseManager.SendSoftwareComplianceAlerts");
    }
}
