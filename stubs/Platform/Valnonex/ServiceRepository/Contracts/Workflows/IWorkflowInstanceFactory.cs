// Stand-in for the application platform: the workflow engine's access to running workflow instances.
namespace Valnonex.ServiceRepository.Contracts.Workflows
{
    public interface IWorkflowInstanceFactory
    {
        IWorkflowInstanceExecuter GetExecuter();
    }
}
