// Stand-in for the application platform: the legacy licence-management engine's catalogue (LIS) update manager service (registered only; nothing here calls it).
using talnerex.LicenseManager.LIS.BizLogic.Components.Processes;

namespace talnerex.LicenseManager.BizLogic.Services
{
    public class LisUpdateManagerService : ILisUpdateManager
    {
    }
}
