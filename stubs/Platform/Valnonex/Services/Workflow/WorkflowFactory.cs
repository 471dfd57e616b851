// Stand-in for the application platform: starts and resumes workflows of the engine (see WorkflowEngine: no WF4 run).
using System;
using Valnonex.ServiceRepository.Contracts;

namespace Valnonex.Services.Workflow
{
    public class WorkflowFactory
    {
        public WorkflowFactory(string workflowName)
        {
            if (string.IsNullOrEmpty(workflowName)) throw new ArgumentNullException(nameof(workflowName));
            WorkflowName = workflowName;
        }

        public string WorkflowName { get; }

        /// <summary>Queues a new instance; returns its instance ID.</summary>
        public Guid StartWorkflow(WorkflowArgument[] arguments, ObjectReference[] relatedObjects, string metaInfo = null)
        {
            Guid instanceId = Guid.NewGuid();
            WorkflowEngine.Record("Start", WorkflowName, instanceId, Guid.Empty, new object[] { arguments ?? new WorkflowArgument[0], relatedObjects, metaInfo });
            return instanceId;
        }

        public void ResumeWorkflow(Guid instanceId, Guid processId, string bookmarkName, object inputValue)
        {
            WorkflowEngine.Record("Resume", WorkflowName, instanceId, processId, new[] { bookmarkName, inputValue });
        }
    }
}
