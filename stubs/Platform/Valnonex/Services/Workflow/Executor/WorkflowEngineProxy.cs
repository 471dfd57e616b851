// Stand-in for the application platform: an engine handle that records its requests (see WorkflowEngine: no WF4 run).
using System;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.Workflows.Contracts;

namespace Valnonex.Services.Workflow.Executor
{
    public class WorkflowEngineProxy : IWorkflowEngineProxy
    {
        public WorkflowEngineProxy(string workflowName, Guid workflowId, Guid versionId)
        {
            WorkflowName = workflowName;
            WorkflowId = workflowId;
            VersionId = versionId;
        }

        public string WorkflowName { get; }
        public Guid WorkflowId { get; }
        public Guid VersionId { get; }

        public Guid StartSubWorkflow(IWorkflowArgument[] arguments, ObjectReference[] relatedObjects, string callback)
        {
            Guid instanceId = Guid.NewGuid();
            WorkflowEngine.Record("StartSubWorkflow", WorkflowName, instanceId, Guid.Empty, new object[] { arguments, relatedObjects, callback, VersionId });
            return instanceId;
        }

        public void RestartWorkflow(Guid processId, IWorkflowArgument[] arguments, Guid versionId)
        {
            WorkflowEngine.Record("Restart", WorkflowName, Guid.Empty, processId, new object[] { arguments, versionId });
        }

        public void ResumeWorkflow(Guid instanceId, Guid processId, string bookmarkName, object argument)
        {
            WorkflowEngine.Record("Resume", WorkflowName, instanceId, processId, new[] { bookmarkName, argument });
        }
    }
}
