// Stand-in for the application platform: the legacy licence-management engine's worker contract IOracleInventoryWorker.
namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface IOracleInventoryWorker
    {
        void ProcessOracleInventory();
    }
}
