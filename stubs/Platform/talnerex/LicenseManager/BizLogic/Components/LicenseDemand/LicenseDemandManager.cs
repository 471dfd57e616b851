// Stand-in for the application platform: the legacy licence-management engine: LicenseDemandManager (its work is not here; each step is recorded).
using System;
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

        public void ApproveDemands(Guid[] demandObjIds, string comment) => Record("ApproveDemands", demandObjIds);

        public void DenyDemands(Guid[] demandObjIds, string comment) => Record("DenyDemands", demandObjIds);

        public void ResetDemands(Guid[] demandObjIds, string comment) => Record("ResetDemands", demandObjIds);

        public void RegisterManualDemands(Guid[] softwareObjIds, Guid[] targetIds) => Record("RegisterManualDemands", softwareObjIds);

        public void RegisterAnonymousDemand(Guid[] softwareObjIds) => Record("RegisterAnonymousDemand", softwareObjIds);

        public void SetLicenseModel(Guid[] demandObjIds, Guid licenseModelId) => Record("SetLicenseModel", demandObjIds);

        public void SetSoftware(Guid[] demandObjIds, Guid softwareId, Guid licenseModelId) => Record("SetSoftware", demandObjIds);

        public void IgnoreDemands(Guid[] demandObjIds, Guid baseDemandId, string reason) => Record("IgnoreDemands", demandObjIds);

        public void ResetIgnoredDemands(Guid[] demandObjIds, bool exceptFromCalculation, string reason) => Record("ResetIgnoredDemands", demandObjIds);

        public void DeleteDemands(Guid[] demandObjIds) => Record("DeleteDemands", demandObjIds);

        public void RemoveInvalidDemands() => EngineCalls.Record("LicenseDemandManager.RemoveInvalidDemands");

        public void ApplyChanges(Guid demandObjId, bool isReinitRequired) => EngineCalls.Record("LicenseDemandManager.ApplyChanges(" + isReinitRequired + ")");

        public void ActivateDemandCreation(Guid ruleObjId, bool isActive) => EngineCalls.Record("LicenseDemandManager.ActivateDemandCreation(" + isActive + ")");

        public void ProcessDeleteDemandRule(Guid ruleObjId) => EngineCalls.Record("LicenseDemandManager.ProcessDeleteDemandRule");

        /// <summary>Whether demand data refers to the licence model (table LCMLicenseDemandClassBase, column LicenseModel).</summary>
        public bool IsLicenseModelUsed(Guid licenseModelId)
            => Stubs.Data.SqlDb.TableExists("LCMLicenseDemandClassBase")
               && Convert.ToInt32(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM LCMLicenseDemandClassBase WHERE LicenseModel = @id", new System.Collections.Generic.Dictionary<string, object> { { "@id", licenseModelId } })) > 0;

        private static void Record(string step, Guid[] ids) => EngineCalls.Record("LicenseDemandManager." + step + "(" + (ids?.Length ?? 0) + ")");
    }
}
