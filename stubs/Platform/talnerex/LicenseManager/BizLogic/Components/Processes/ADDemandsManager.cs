// Stand-in for the application platform: the legacy licence-management engine: ADDemandsManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class ADDemandsManager
    {
        public static ADDemandsManager Instance { get; } = new ADDemandsManager();

        public void RemoveInvalidDemands() => EngineCalls.Record("ADDemandsManager.RemoveInvalidDemands");

        public void CreateDemands() => EngineCalls.Record("ADDemandsManager.CreateDemands");
    }
}
