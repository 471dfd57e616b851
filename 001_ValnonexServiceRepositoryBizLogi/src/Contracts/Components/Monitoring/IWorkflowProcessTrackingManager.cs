using System;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// Records and reads the tracking of workflow processes by workflow instance.
    /// </summary>
    public interface IWorkflowProcessTrackingManager
    {
        void ProcessStart(ProcessStartRecord record);
        Guid WorkflowProcessEnd(Guid workflowInstanceId, ProcessEndRecord record);
        WfProcessStateInfo[] GetProcessesStateInfo(Guid[] processIds);
        /// <summary>The process (object) id of a workflow instance; Guid.Empty when none.</summary>
        Guid GetProcessByInstanceId(Guid instanceId);
        WorkflowArgument[] GetInputArguments(Guid instanceId);
    }
}
