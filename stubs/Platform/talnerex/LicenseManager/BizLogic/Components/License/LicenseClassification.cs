// Stand-in for the application platform: the legacy licence-management engine: LicenseClassification (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.License
{
    public class LicenseClassification
    {
        public static LicenseClassification Instance { get; } = new LicenseClassification();

        public void ProcessUnclassifiedLicenses() => EngineCalls.Record("LicenseClassification.ProcessUnclassifiedLicenses");
    }
}
