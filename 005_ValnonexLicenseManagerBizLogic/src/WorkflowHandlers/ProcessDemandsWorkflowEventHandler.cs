/*
 * Reacts to the end of a reconciliation workflow instance. On completion it reads the instance's
 * input arguments and, depending on the result, reports a cancelled, error or post-processing
 * status to the background process notification service. It then deletes the package folder and
 * file named by the queue and package arguments. A successful run starts post processing on a
 * background task, so OnCompleted returns without waiting for it. Any exception in this path is
 * logged and not rethrown.
 */
using System;
using System.Linq;
using Valnonex.Contracts.Common.BackgroundProcessing;
using Valnonex.LicenseManager.BizLogic.Common;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.LicenseManager.BizLogic.Services;
using Valnonex.Resources;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.Services.Client;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.SPS.Instrumentation;

namespace Valnonex.LicenseManager.BizLogic.WorkflowHandlers
{
    public class ProcessDemandsWorkflowEventHandler : IWorkflowInstanceEventHandler
    {
        /// <summary>
        /// Used for this handler's errors and warnings; status messages go through LogHelper
        /// instead.
        /// </summary>
        private static readonly talnerex.SPS.Instrumentation.ILogger Log = 
            LoggerManager.GetLog(typeof(ProcessDemandsWorkflowEventHandler));
        private readonly IBackgroundProcessNotificationService _backgroundProcessNotificationService;

        /// <summary>
        /// Holds the workflow's input arguments, fetched once per completed instance by its
        /// instance id.
        /// </summary>
        private class ReconciliationWorkflowArguments
        {
            public readonly Guid BackgroundProcessId;
            public readonly bool IsBatchProcessing;
            public readonly string QueueName;
            public readonly string PackageName;

            public ReconciliationWorkflowArguments(WorkflowInstanceEndRecord data)
            {
                var workflowArguments = GetWorkflowArguments(data);
                // A missing argument leaves the string null, which later makes DeletePackage skip
                // the deletion.
                QueueName = workflowArguments.FirstOrDefault(arg => arg.Name == WorkflowInputParameterNames.QueueName)?.Value.ToString();
                PackageName = workflowArguments.FirstOrDefault(arg => arg.Name == WorkflowInputParameterNames.PackageName)?.Value.ToString();
                // TryParse leaves Guid.Empty or false when the argument is missing or cannot be
                // parsed; Guid.Empty later suppresses every status notification.
                Guid.TryParse(workflowArguments.FirstOrDefault(arg => arg.Name == WorkflowInputParameterNames.BackgroundProcessId)?.Value.ToString(), out BackgroundProcessId);
                bool.TryParse(workflowArguments.FirstOrDefault(arg => arg.Name == WorkflowInputParameterNames.IsBatchProcessing)?.Value.ToString(), out IsBatchProcessing);
            }
            
            private WorkflowArgument[] GetWorkflowArguments(WorkflowInstanceEndRecord data)
            {
                return GenericComponentFactory.Execute<IWorkflowProcessTrackingManager, WorkflowArgument[]>(
                    svc => svc.GetInputArguments(data.WorklowInstanceId));
            }
        }
        
        public ProcessDemandsWorkflowEventHandler(IBackgroundProcessNotificationService backgroundProcessNotificationService)
        {
            _backgroundProcessNotificationService = backgroundProcessNotificationService;
        }
        
        public void OnCompleted(WorkflowInstanceEndRecord data)
        {
            // Exceptions are logged here, so a failure while handling completion does not
            // propagate out of the event.
            try
            {
                OnCompletedInternal(data);
            }
            catch (Exception exception)
            {
                Log.Error("Error occurred during Reconciliation WF post processing.", exception);
            }
        }

        /// <summary>
        /// Nothing is done when an instance starts; all handling happens on completion.
        /// </summary>
        public void OnStarted(Guid processId, Guid instanceId)
        {
        }

        private void OnCompletedInternal(WorkflowInstanceEndRecord data)
        {
            var args = new ReconciliationWorkflowArguments(data);
            
            // Terminated and Aborted share the cancelled status. Any other result sends no status
            // notification but still reaches the package deletion.
            switch (data.Result)
            {
                case ProcessResult.Terminated:
                case ProcessResult.Aborted:
                    OnTerminate(args, data.Details);
                    break;
                
                case ProcessResult.Error:
                    OnError(args, data.Details);
                    break;
                
                case ProcessResult.Completed:
                    OnSuccess(args);
                    break;
            }

            // Runs for every result, and after a successful run it does not wait for the
            // post-processing task started by OnSuccess.
            DeletePackage(data.ProcessId, args);
        }
        
        private void DeletePackage(Guid processId, ReconciliationWorkflowArguments workflowArguments)
        {            
            // Both names are needed to locate the package, so if either is missing, only a warning
            // is logged and nothing is deleted.
            if(workflowArguments.QueueName == null || workflowArguments.PackageName == null)
            {
                Log.Warning($"Cannot delete target folder for ConnectorWorkflow. WF instance ID: {processId}. " +
                    $"{nameof(workflowArguments.QueueName)}: {workflowArguments.QueueName}, {nameof(workflowArguments.PackageName)}: {workflowArguments.PackageName}");

                return;
            }

            PackageService.DeletePackageFolder(workflowArguments.QueueName, workflowArguments.PackageName, processId);
            PackageService.DeletePackageFile(workflowArguments.QueueName, workflowArguments.PackageName, processId);
        }

        private void OnTerminate(ReconciliationWorkflowArguments args, string details)
        {
            LogHelper.LogInfo("Reconciliation workflow has been terminated: " + details);
            FinishBackgroundProcessNotifications("LicenseManagement.LRQProcessing.Cancelled", args.BackgroundProcessId);
        }

        private void OnError(ReconciliationWorkflowArguments args, string details)
        {
            LogHelper.LogError("Reconciliation workflow has been finished with an error: " + details);
            FinishBackgroundProcessNotifications("LicenseManagement.LRQProcessing.Error", args.BackgroundProcessId);
        }

        private void OnSuccess(ReconciliationWorkflowArguments workflowArguments)
        {
            LogHelper.LogInfo("Reconciliation workflow has been finished successfully. Starting post processing tasks execution.");
            
            // Post processing runs on a thread-pool task, and its exceptions are caught and logged
            // inside the task rather than by OnCompleted.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Progress is set to 90 before post processing and to 100 with the finished
                    // status in the finally block, so the process is marked finished even when
                    // post processing throws.
                    AddBackgroundProcessNotification("LicenseManagement.LRQProcessing.PostProcessing",
                                                     workflowArguments.BackgroundProcessId,
                                                     90);

                    ServiceProviderManager.GetService<IReconciliationWorkflowService>().
                        RunWorkflowPostProcessing(workflowArguments.IsBatchProcessing);
                }
                catch (Exception exception)
                {
                    Log.Error("Reconciliation WF post processing failed.", exception);
                }
                finally
                {
                    FinishBackgroundProcessNotifications("LicenseManagement.LRQProcessing.Finished",
                                                         workflowArguments.BackgroundProcessId);
                }
            });
        }

        private void FinishBackgroundProcessNotifications(string statusStringId, Guid backgroundProcessNotificationsId)
        {
            // Every final status (cancelled, error, finished) is reported as 100 percent.
            AddBackgroundProcessNotification(statusStringId, backgroundProcessNotificationsId, 100);
        }

        private void AddBackgroundProcessNotification(string statusStringId, Guid backgroundProcessNotificationsId, int percentageProgress)
        {
            // A Guid.Empty id means the workflow had no usable background process id argument, so
            // no status is sent.
            if (backgroundProcessNotificationsId == Guid.Empty)
                return;

            // The status text is looked up from GRM by the given string id.
            var statusText = GRM.GetString(statusStringId);
            _backgroundProcessNotificationService.ChangeProcessStatus(backgroundProcessNotificationsId, statusText, percentageProgress);
        }
    }
}
