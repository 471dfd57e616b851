// Stand-in for the application platform: the legacy licence-management engine: RuleDemandsManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class RuleDemandsManager
    {
        public static RuleDemandsManager Instance { get; } = new RuleDemandsManager();

        public void RemoveInvalidDemands() => EngineCalls.Record("RuleDemandsManager.RemoveInvalidDemands");

        public void CreateDemands() => EngineCalls.Record("RuleDemandsManager.CreateDemands");
    }
}
