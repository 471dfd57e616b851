/*
 * Starts a workflow by name and later reports its state into a background process record. Execute
 * must run first: it starts the workflow with the given arguments and the ObjectReferences set
 * beforehand, and it keeps the instance id and whether the start failed. UpdateProcessInfo then
 * resolves and caches the tracked process id once. It also sets the finish time and localized
 * status text from the process tracking service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Resources;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Services.Workflow;
using Valnonex.Workflows.Contracts.Process;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// Helper class(!) for starting workflow
    /// </summary>
    class StartWorkflowOperation
    {
        private readonly IWorkflowProcessTrackingManager _workflowProcessTrackingManager;
        private readonly IProcessTrackingService _processTrackingService;
        /// <summary>
        /// Set by each Execute call and read by UpdateProcessInfo to choose between the not-started
        /// message and a tracking lookup.
        /// </summary>
        private bool _failedToStart;

        public StartWorkflowOperation(IWorkflowProcessTrackingManager workflowProcessTrackingManager, IProcessTrackingService processTrackingService)
        {
            _workflowProcessTrackingManager = workflowProcessTrackingManager;
            _processTrackingService = processTrackingService;
        }

        public ObjectReference[] ObjectReferences { get; set; }

        public Guid Execute(string wfName, List<WorkflowArgument> args, string metaInfo = null)
        {
            WorkflowFactory wf = new WorkflowFactory(wfName);
            // A failed start is logged at info level instead of thrown. The returned id is then
            // whatever InstanceId held before, which is Guid.Empty on a first call.
            try
            {
                    InstanceId = wf.StartWorkflow(args.ToArray(), ObjectReferences, metaInfo);
                    _failedToStart = false;
                }
                catch (Exception ex)
                {
                    LogFactory.GetLogger().Info($"Cannot start Workflow '{wfName}'. Error: {ex}");
                    _failedToStart = true;
                }
            

            return InstanceId;
        }

        public void UpdateProcessInfo(BackgroundProcessInfo info)
        {
            // Reset on every call, so only a failed start or a finished tracked state sets a
            // finish time.
            info.FinishTime = null;
            if (_failedToStart)
            {
                info.FinishTime = info.FinishTime ?? (info.FinishTime = DateTime.UtcNow);
                info.StatusDetails = GRM.GetString(typeof(WorkflowManager), "WorkflowNotStarted");
            }
            else
            {
                // Resolved once and cached. When the tracking manager finds no process for the
                // instance id, the instance id itself is used for the lookup.
                if (WorkflowInstanceObjectId == Guid.Empty)
                {
                    // get workflow instance id
                    WorkflowInstanceObjectId = _workflowProcessTrackingManager.GetProcessByInstanceId(InstanceId);

                    // if None, take the instance Id
                    if (WorkflowInstanceObjectId == Guid.Empty)
                    {
                        WorkflowInstanceObjectId = InstanceId;
                    }
                }

                try
                {
                    ProcessTrackingInfo pInfo = _processTrackingService.GetProcessInfo(WorkflowInstanceObjectId);
                    // Canceled, stopped, completed and closed processes take their end time from
                    // tracking; any other state keeps a null finish time.
                    if (pInfo.State == ProcessTrackingState.Canceled || pInfo.State == ProcessTrackingState.Stopped
                        || pInfo.State == ProcessTrackingState.Completed || pInfo.State == ProcessTrackingState.Closed)
                    {
                        info.FinishTime = pInfo.End;
                    }

                    info.StatusDetails = GRM.GetString(typeof (WorkflowManager),pInfo.State.ToString());

                    // For a process that is not completed, the name of the last recorded step is
                    // appended after the localized LastStep text.
                    if(pInfo.ProgressSteps != null && pInfo.ProgressSteps.Length > 0 && pInfo.State != ProcessTrackingState.Completed)
                    {
                        info.StatusDetails += GRM.GetString(typeof(WorkflowManager), "LastStep") + pInfo.ProgressSteps.Last().Name;
                    }
                }
                catch
                {
                }
            }
        }

        private Guid InstanceId { get; set; }

        private Guid WorkflowInstanceObjectId { get; set; }
    }
}
