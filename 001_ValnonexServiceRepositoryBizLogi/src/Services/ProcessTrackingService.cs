/*
 * Forwards each process tracking call unchanged to one of two managers injected through the
 * constructor. The workflow tracking manager handles workflow process start and end and bulk state
 * lookups. The general tracking manager handles state updates, process queries, hierarchy, and
 * step start, suspend, resume and end events. No argument is checked or altered, and results are
 * returned as the managers produce them.
 */
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.BizLogic.Services {
    using System;

    public class ProcessTrackingService : IProcessTrackingService {
        /// <summary>
        /// Serves WorkflowProcessEnd, WorkflowProcessStart and GetProcessesStateInfo.
        /// </summary>
        private readonly IWorkflowProcessTrackingManager _workflowProcessTrackingManager;

        /// <summary>
        /// Serves every other member of this class.
        /// </summary>
        private readonly IProcessTrackingManager _processTrackingManager;

        /// <summary>
        /// Neither manager is null-checked here, so a missing one fails only when a method that
        /// uses it is called.
        /// </summary>
        public ProcessTrackingService(IProcessTrackingManager trackingManager, IWorkflowProcessTrackingManager workflowProcessTrackingManager) {
            _processTrackingManager = trackingManager;
            _workflowProcessTrackingManager = workflowProcessTrackingManager;
        }

        /// <summary>
        /// All seven arguments pass through unchanged, including the initial state and the reason.
        /// </summary>
        public void UpdateProcessState(Guid processId, ProcessTrackingState targetState, string details, DateTime eventTime, bool processEnd, ProcessTrackingState initialState, WorkflowProcessTrackingStateReason reason) {
            _processTrackingManager.UpdateProcessState(processId, targetState, details, eventTime, processEnd, initialState, reason);
        }

        public ProcessTrackingInfo GetProcessInfo(Guid processId) {
            return _processTrackingManager.GetProcessInfo(processId);
        }

        public ProcessRelatedObject[] GetProcessRelatedObjects(Guid processId) {
            return _processTrackingManager.GetProcessRelatedObjects(processId);
        }

        public ProcessBasicInfo[] FindProcesses(ProcessTrackingSearchCreteria criteria) {
            return _processTrackingManager.FindProcesses(criteria);
        }

        /// <summary>
        /// Returns whatever Guid the workflow manager produces for the ended workflow instance.
        /// </summary>
        public Guid WorkflowProcessEnd(Guid workflowInstanceId, ProcessEndRecord record) {
            return _workflowProcessTrackingManager.WorkflowProcessEnd(workflowInstanceId, record);
        }
        
        /// <summary>
        /// A plain process end goes to the general manager, unlike WorkflowProcessEnd above.
        /// </summary>
        public void ProcessEnd(ProcessEndRecord record) {
            _processTrackingManager.ProcessEnd(record);
        }

        public void ProcessResume(ProcessResumeRecord record) {
            _processTrackingManager.ProcessResume(record);
        }

        /// <summary>
        /// The public name carries a Workflow prefix, but the manager method it calls is
        /// ProcessStart.
        /// </summary>
        public void WorkflowProcessStart(ProcessStartRecord record) {
            _workflowProcessTrackingManager.ProcessStart(record);
        }

        public void ProcessStepStart(ProcessStepStartRecord record) {
            _processTrackingManager.ProcessStepStart(record);
        }

        public void ProcessSuspend(ProcessSuspendRecord record) {
            _processTrackingManager.ProcessSuspend(record);
        }

        public ProcessHierarchyInfo GetProcessHierarchy(Guid processId) {
            return _processTrackingManager.GetProcessHierarchy(processId);
        }

        /// <summary>
        /// The ids are handed over as one batch and the manager's array is returned as is.
        /// </summary>
        public WfProcessStateInfo[] GetProcessesStateInfo(Guid[] wfProcessIds) {
            return _workflowProcessTrackingManager.GetProcessesStateInfo(wfProcessIds);
        }
    }
}
