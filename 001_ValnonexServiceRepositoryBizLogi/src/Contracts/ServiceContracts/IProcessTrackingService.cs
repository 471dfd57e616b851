/*
 * Declares how workflow process progress is recorded and read. Record objects report starts,
 * steps, suspensions, resumptions and ends, while queries return a process's info, related
 * objects, hierarchy and states.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IProcessTrackingService
    {
        /// <summary>
        /// Receives the initial and target states, the event time, a reason and a processEnd flag
        /// in a single call.
        /// </summary>
        void UpdateProcessState(Guid processId, ProcessTrackingState targetState, string details, DateTime eventTime, bool processEnd, ProcessTrackingState initialState, WorkflowProcessTrackingStateReason reason);
        ProcessTrackingInfo GetProcessInfo(Guid processId);
        ProcessRelatedObject[] GetProcessRelatedObjects(Guid processId);
        ProcessBasicInfo[] FindProcesses(ProcessTrackingSearchCreteria criteria);
        /// <summary>
        /// Unlike ProcessEnd, this takes a workflow instance id along with the record and returns a
        /// Guid.
        /// </summary>
        Guid WorkflowProcessEnd(Guid workflowInstanceId, ProcessEndRecord record);
        void ProcessEnd(ProcessEndRecord record);
        void ProcessResume(ProcessResumeRecord record);
        void WorkflowProcessStart(ProcessStartRecord record);
        void ProcessStepStart(ProcessStepStartRecord record);
        void ProcessSuspend(ProcessSuspendRecord record);
        ProcessHierarchyInfo GetProcessHierarchy(Guid processId);
        WfProcessStateInfo[] GetProcessesStateInfo(Guid[] wfProcessIds);
    }
}
