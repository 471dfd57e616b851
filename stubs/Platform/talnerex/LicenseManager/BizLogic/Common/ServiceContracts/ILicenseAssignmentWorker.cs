// Stand-in for the application platform: the legacy licence-management engine's worker contract ILicenseAssignmentWorker.
namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface ILicenseAssignmentWorker
    {
        void AssignLicensesToSoftware();
    }
}
