// Stand-in for the application platform: how much the workflow engine records of a run.
namespace Valnonex.Workflows.Contracts.Monitoring
{
    public enum WorkflowMonitoringLevel
    {
        None = 0,
        Minimal = 1,
        Full = 2
    }
}
