// Stand-in for the application platform: the state the workflow engine tracks for a workflow process.
namespace Valnonex.Workflows.Contracts.Process
{
    public enum WorkflowProcessTrackingState
    {
        Running = 0,
        Completed = 1,
        Suspended = 2,
        Aborted = 3,
        Terminated = 4,
        Canceled = 5,
        Cleanup = 6
    }
}
