// Stand-in for the application platform: the legacy licence-management engine's catalogue (LIS) update manager (registered only; nothing here calls it).
namespace talnerex.LicenseManager.LIS.BizLogic.Components.Processes
{
    public interface ILisUpdateManager
    {
    }
}
