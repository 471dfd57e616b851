/*
 * Declares the tracking of processes by process id. It covers conditional state changes, reads of
 * a process, its related objects or its hierarchy, searches, and the end, resume, suspend and
 * step-start events. ProcessTrackingManager implements it over the repository's process objects.
 */
using System;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    /// <summary>
    /// Records and reads the tracking of processes (workflow runs and their steps).
    /// </summary>
    public interface IProcessTrackingManager
    {
        void UpdateProcessState(Guid processId, ProcessTrackingState targetState, string details, DateTime eventTime, bool processEnd, ProcessTrackingState initialState, WorkflowProcessTrackingStateReason reason);
        ProcessTrackingInfo GetProcessInfo(Guid processId);
        ProcessRelatedObject[] GetProcessRelatedObjects(Guid processId);
        ProcessBasicInfo[] FindProcesses(ProcessTrackingSearchCreteria criteria);
        void ProcessEnd(ProcessEndRecord record);
        void ProcessResume(ProcessResumeRecord record);
        void ProcessStepStart(ProcessStepStartRecord record);
        void ProcessSuspend(ProcessSuspendRecord record);
        ProcessHierarchyInfo GetProcessHierarchy(Guid processId);
    }
}
