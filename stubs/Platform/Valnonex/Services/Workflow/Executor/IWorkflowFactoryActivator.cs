// Stand-in for the application platform: makes engine handles for a workflow version.
using System;
using Valnonex.Workflows.Contracts.Monitoring;

namespace Valnonex.Services.Workflow.Executor
{
    public interface IWorkflowFactoryActivator
    {
        IWorkflowEngineProxy Create(string workflowName, Guid versionId, Guid workflowId, WorkflowMonitoringLevel monitoringLevel, string binariesHash);
    }
}
