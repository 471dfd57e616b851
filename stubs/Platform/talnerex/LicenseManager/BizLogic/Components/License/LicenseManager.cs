// Stand-in for the application platform: the legacy licence-management engine: LicenseManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.License
{
    public class LicenseManager
    {
        public static LicenseManager Instance { get; } = new LicenseManager();

        public void ApplyChanges(System.Guid licenseObjId, bool isReinitRequired) => EngineCalls.Record("LicenseManager.ApplyChanges(" + isReinitRequired + ")");

        public void EndOfMaintenanceLicense(System.Guid licenseObjId) => EngineCalls.Record("LicenseManager.EndOfMaintenanceLicense");

        public void SetLicenseModel(System.Guid[] licenseObjIds, System.Guid licenseModelId) => EngineCalls.Record("LicenseManager.SetLicenseModel(" + licenseObjIds.Length + ")");

        public void TransferLicenses(System.Guid[] licenseObjIds, System.Guid licensePool) => EngineCalls.Record("LicenseManager.TransferLicenses(" + licenseObjIds.Length + ")");

        public void LeaseLicenses(System.Guid[] licenseObjIds, System.Guid licensePool) => EngineCalls.Record("LicenseManager.LeaseLicenses(" + licenseObjIds.Length + ")");

        public Common.DataContracts.LicenseTypeDetails GetLicenseTypeDetails(Common.DataContracts.LicenseType type)
            => new Common.DataContracts.LicenseTypeDetails { Type = type, RequiresBaseLicense = type == Common.DataContracts.LicenseType.Update };

        public void StartPostProcessDeletedLicenses() => EngineCalls.Record("LicenseManager.StartPostProcessDeletedLicenses");

        public void SendSoftwareComplianceAlerts() => EngineCalls.Record("LicenseManager.SendSoftwareComplianceAlerts");

        public void ProcessDeletedLicense(System.Guid software, bool unlimited, int availableCount) => EngineCalls.Record("LicenseManager.ProcessDeletedLicense(" + unlimited + "," + availableCount + ")");

        public void ApplyLicensePoolChanges(System.Guid licensePoolObjId) => EngineCalls.Record("LicenseManager.ApplyLicensePoolChanges");
    }
}
