// Stand-in for the application platform: the legacy licence-management engine's contract of the reconciliation workflow service.
namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface IReconciliationWorkflowService
    {
        void RunWorkflow();

        void RunWorkflowPostProcessing(bool isAfterBatchProcessing);
    }
}
