// Stand-in for the application platform: the workflow engine. WF4 does not run here, so every request
// (start, resume, cancel, suspend, terminate, clean-up) is kept in an in-memory journal instead.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Services.Workflow
{
    public static class WorkflowEngine
    {
        private static readonly List<EngineRequest> Journal = new List<EngineRequest>();

        /// <summary>The requests made in this process, oldest first.</summary>
        public static IList<EngineRequest> Requests { get { lock (Journal) return Journal.ToList(); } }

        public static void Record(string action, string workflowName, Guid instanceId, Guid processId, object data = null)
        {
            lock (Journal) Journal.Add(new EngineRequest(action, workflowName, instanceId, processId, data));
        }

        public class EngineRequest
        {
            public EngineRequest(string action, string workflowName, Guid instanceId, Guid processId, object data)
            {
                Action = action;
                WorkflowName = workflowName;
                InstanceId = instanceId;
                ProcessId = processId;
                Data = data;
            }

            public string Action { get; }
            public string WorkflowName { get; }
            public Guid InstanceId { get; }
            public Guid ProcessId { get; }
            public object Data { get; }
        }
    }
}
