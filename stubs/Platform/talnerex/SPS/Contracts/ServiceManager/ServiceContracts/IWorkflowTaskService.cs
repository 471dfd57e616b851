// Stand-in for the application platform: the legacy service manager's workflow task service (no module calls a member of it).
namespace talnerex.SPS.Contracts.ServiceManager.ServiceContracts
{
    public interface IWorkflowTaskService
    {
    }
}
