// Stand-in for the application platform: kinds of tracking events.
namespace Valnonex.Workflows.Contracts.Monitoring
{
    public enum WorkflowEventType
    {
        WorkflowInstance = 0,
        ActivityState = 1,
        ActivityScheduled = 2,
        FaultPropagation = 3,
        Bookmark = 4
    }
}
