// Stand-in for the application platform: the legacy licence-management engine: RecoveryObjectsManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class RecoveryObjectsManager
    {
        public static RecoveryObjectsManager Instance { get; } = new RecoveryObjectsManager();

        public void RemoveInvalidDemands() => EngineCalls.Record("RecoveryObjectsManager.RemoveInvalidDemands");

        public void RecalculateLCMObjectStatistics() => EngineCalls.Record("RecoveryObjectsManager.RecalculateLCMObjectStatistics");
    }
}
