// Stand-in for the legacy service manager engine of the platform: the workflow task service (no module calls a member of it).
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    public class WorkflowTaskService : IWorkflowTaskService
    {
    }
}
