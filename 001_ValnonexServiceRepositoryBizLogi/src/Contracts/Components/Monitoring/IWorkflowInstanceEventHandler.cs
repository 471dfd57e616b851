using System;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// Told by the workflow engine when a workflow instance starts and ends.
    /// </summary>
    public interface IWorkflowInstanceEventHandler
    {
        void OnStarted(Guid processId, Guid instanceId);
        void OnCompleted(WorkflowInstanceEndRecord result);
    }
}
