// Stand-in for the application platform: the legacy licence-management engine's worker contract IFingerprintAssignmentWorker.
namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface IFingerprintAssignmentWorker
    {
        void AssignFingerprintsToSoftware();
    }
}
