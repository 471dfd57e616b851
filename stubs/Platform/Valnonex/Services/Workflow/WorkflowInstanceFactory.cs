// Stand-in for the application platform: the engine's instance executer (see WorkflowEngine: no WF4 run).
using System;
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.Services.Workflow
{
    public class WorkflowInstanceFactory : IWorkflowInstanceFactory
    {
        public IWorkflowInstanceExecuter GetExecuter() => new WorkflowInstanceExecuter();

        private sealed class WorkflowInstanceExecuter : IWorkflowInstanceExecuter
        {
            public void Execute(WorkflowInstanceAction action, WorkflowInstanceDescriptor instance)
            {
                WorkflowEngine.Record(action.ToString(), instance.Name, instance.InstanceId, instance.Id);
            }

            public void CleanUp(List<KeyValuePair<Guid, WorkflowProcessTrackingState>> processes)
            {
                foreach (var process in processes)
                    WorkflowEngine.Record("CleanUp", null, Guid.Empty, process.Key, process.Value);
            }
        }
    }
}
