// Stand-in for the application platform: the legacy licence-management engine: LicenseDemandManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.LicenseDemand
{
    public class LicenseDemandManager
    {
        public static LicenseDemandManager Instance { get; } = new LicenseDemandManager();

        public void StartPostProcessDeletedDemands() => EngineCalls.Record("LicenseDemandManager.StartPostProcessDeletedDemands");

        public void StartPostProcessDeletedTargets() => EngineCalls.Record("LicenseDemandManager.StartPostProcessDeletedTargets");

        public void RaiseMissingConfirmationComplianceRuleEvent() => EngineCalls.Record("LicenseDemandManager.RaiseMissingConfirmationComplianceRuleEvent");

        public void EntitleZeroCountDemandsAsync() => EngineCalls.Record("LicenseDemandManager.EntitleZeroCountDemandsAsync");
    }
}
