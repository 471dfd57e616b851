// Stand-in for the application platform: makes recording engine handles (see WorkflowEngine: no WF4 run).
using System;
using Valnonex.Workflows.Contracts.Monitoring;

namespace Valnonex.Services.Workflow.Executor
{
    public class WorkflowFactoryActivator : IWorkflowFactoryActivator
    {
        public IWorkflowEngineProxy Create(string workflowName, Guid versionId, Guid workflowId, WorkflowMonitoringLevel monitoringLevel, string binariesHash)
        {
            if (string.IsNullOrEmpty(workflowName)) throw new ArgumentNullException(nameof(workflowName));
            return new WorkflowEngineProxy(workflowName, workflowId, versionId);
        }
    }
}
