// Stand-in for the application platform: the legacy licence-management engine: demand steps of the reconciliation post processing (recorded).
namespace talnerex.LicenseManager.BizLogic.Components.LicenseDemand
{
    public static class ReconciliationWorkflowDemandHelper
    {
        public static void RemoveEntitlementsForConsolidatedDemands() => EngineCalls.Record("ReconciliationWorkflowDemandHelper.RemoveEntitlementsForConsolidatedDemands");

        public static void ResetDemandsWithInconsistentCount(bool isAfterBatchProcessing) => EngineCalls.Record("ReconciliationWorkflowDemandHelper.ResetDemandsWithInconsistentCount(" + isAfterBatchProcessing + ")");

        public static void ReactivateRelatedSoftwareLicenses() => EngineCalls.Record("ReconciliationWorkflowDemandHelper.ReactivateRelatedSoftwareLicenses");
    }
}
