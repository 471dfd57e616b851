// Stand-in for the application platform: the state a tracking event reports.
namespace Valnonex.Workflows.Contracts.Monitoring
{
    public enum WorkflowEventState
    {
        Executing = 0,
        Closed = 1,
        Faulted = 2,
        Canceled = 3
    }
}
