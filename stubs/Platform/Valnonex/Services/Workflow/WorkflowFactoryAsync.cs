// Stand-in for the application platform: starts a workflow asynchronously (no WF4 engine here: a start is kept in the in-memory list of started instances).
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.ServiceRepository.Contracts;

namespace Valnonex.Services.Workflow
{
    public class WorkflowFactoryAsync
    {
        private static readonly List<StartedWorkflow> Started = new List<StartedWorkflow>();

        public WorkflowFactoryAsync(string workflowName)
        {
            if (string.IsNullOrEmpty(workflowName)) throw new ArgumentNullException(nameof(workflowName));
            WorkflowName = workflowName;
        }

        public string WorkflowName { get; }

        /// <summary>The workflow instances started in this process, oldest first.</summary>
        public static IList<StartedWorkflow> StartedWorkflows { get { lock (Started) return Started.ToList(); } }

        /// <summary>Queues a new instance with the arguments; returns its instance ID.</summary>
        public Guid StartWorkflow(WorkflowArgument[] arguments)
        {
            var instance = new StartedWorkflow(Guid.NewGuid(), WorkflowName, arguments ?? new WorkflowArgument[0]);
            lock (Started) Started.Add(instance);
            return instance.InstanceId;
        }

        /// <summary>Resumes an instance at a bookmark (recorded by <see cref="WorkflowEngine"/>).</summary>
        public void ResumeWorkflow(Guid instanceId, Guid processId, string bookmarkName, string inputData)
        {
            WorkflowEngine.Record("Resume", WorkflowName, instanceId, processId, new[] { bookmarkName, inputData });
        }

        public class StartedWorkflow
        {
            public StartedWorkflow(Guid instanceId, string workflowName, WorkflowArgument[] arguments)
            {
                InstanceId = instanceId;
                WorkflowName = workflowName;
                Arguments = arguments;
            }

            public Guid InstanceId { get; }
            public string WorkflowName { get; }
            public WorkflowArgument[] Arguments { get; }

            public object this[string argumentName] => Arguments.FirstOrDefault(a => a.Name == argumentName)?.Value;
        }
    }
}
