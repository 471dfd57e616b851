// Stand-in for the application platform: the legacy licence-management engine: SoftwareManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Software
{
    public class SoftwareManager
    {
        public static SoftwareManager Instance { get; } = new SoftwareManager();

        public void StartPostProcessDeletedSoftware() => EngineCalls.Record("SoftwareManager.StartPostProcessDeletedSoftware");
    }
}
