// Stand-in for the application platform: the legacy licence-management engine: FingerprintAssignmentManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class FingerprintAssignmentManager
    {
        public static FingerprintAssignmentManager Instance { get; } = new FingerprintAssignmentManager();

        public void Execute() => EngineCalls.Record("FingerprintAssignmentManager.Execute");
    }
}
