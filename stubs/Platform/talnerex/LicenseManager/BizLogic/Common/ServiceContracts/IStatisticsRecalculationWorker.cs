// Stand-in for the application platform: the legacy licence-management engine's worker contract IStatisticsRecalculationWorker.
namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface IStatisticsRecalculationWorker
    {
    }
}
