// Stand-in for the application platform: manages running instances of the engine (see WorkflowEngine: no WF4 run).
using System;

namespace Valnonex.Services.Workflow
{
    public class WorkflowManagementFactory
    {
        public void Cancel(Guid instanceId, Guid processId) => WorkflowEngine.Record("Cancel", null, instanceId, processId);

        public void Suspend(Guid instanceId, Guid processId, string reason) => WorkflowEngine.Record("Suspend", null, instanceId, processId, reason);

        public void Terminate(Guid instanceId, Guid processId, string reason) => WorkflowEngine.Record("Terminate", null, instanceId, processId, reason);

        public void Unsuspend(Guid instanceId, Guid processId) => WorkflowEngine.Record("Unsuspend", null, instanceId, processId);
    }
}
