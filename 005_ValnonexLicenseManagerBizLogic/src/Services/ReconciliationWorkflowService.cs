/*
 * Runs the reconciliation workflow and its post-processing, each guarded by its own named
 * machine-wide mutex so that only one run of each proceeds at a time across processes. Activate
 * tries its mutex, runs a non-full-scope ReconciliationWorkflowManager, logs any failure and
 * releases the mutex. RunWorkflowPostProcessing does the same for the post-processing chain, but
 * it rethrows errors. IsAnyInstanceRunning reports a static flag that only post-processing sets.
 */
using System;
using System.Threading;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.License;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class ReconciliationWorkflowService : IReconciliationWorkflowService, IReconciliationWorkflowWorker, IWorkerRunningCheck, IActivatable
    {
        /// <summary>
        /// The Global\ prefix puts the named mutex in the machine-wide namespace, so instances in
        /// other sessions and processes contend for the same lock.
        /// </summary>
        public static string GlobalSyncName = @"Global\A0311F05-17B2-43D3-A974-FAB6449CFFE4";

        public static string GlobalPostProcessingSyncName = @"Global\78A59367-CCDF-4287-8079-1E19A8D4B6F9";

        /// <summary>
        /// Static, so every instance in this process shares it; only post-processing sets it, while
        /// Activate and RunWorkflow leave it untouched.
        /// </summary>
        private static bool _isRunning;

        public void Activate()
        {
            // The mutex is created unowned, and the using block disposes it only after
            // RunWorkflowAndReleaseMutex has released it.
            using (var m = new Mutex(false, GlobalSyncName))
            {
                if (!EnterMutex(m))
                    return;

                RunWorkflowAndReleaseMutex(m);
            }
        }

        public void RunWorkflowPostProcessing(bool isAfterBatchProcessing)
        {
            using (var m = new Mutex(false, GlobalPostProcessingSyncName))
            {
                // If another run holds the post-processing mutex, the call logs and returns
                // without doing any work.
                if (!EnterMutex(m))
                    return;

                RunWorkflowPostProcessingAndReleaseMutex(m, isAfterBatchProcessing);
            }
        }

        private static void RunWorkflowPostProcessingAndReleaseMutex(Mutex mutex, bool isAfterBatchProcessing)
        {
            try
            {
                _isRunning = true;
                LogHelper.LogInfo("Reconciliation WF post processing started");

                // The steps run in this fixed order. The batch flag adds two steps: the
                // missing-confirmation event before processed items are reset, and compliance
                // alerts at the very end.
                ReconciliationWorkflowDemandHelper.RemoveEntitlementsForConsolidatedDemands();
                ReconciliationWorkflowDemandHelper.ResetDemandsWithInconsistentCount(isAfterBatchProcessing);
                ReconciliationWorkflowDemandHelper.ReactivateRelatedSoftwareLicenses();

                if (isAfterBatchProcessing)
                {
                    LicenseDemandManager.Instance.RaiseMissingConfirmationComplianceRuleEvent();
                }

                // Processed items are set to an unknown processing state before zero-count demands
                // are entitled.
                SetUnknownProcessingStateForAllProcessed();
                LicenseDemandManager.Instance.EntitleZeroCountDemandsAsync();

                if (isAfterBatchProcessing)
                {
                    talnerex.LicenseManager.BizLogic.Components.License.LicenseManager.Instance.SendSoftwareComplianceAlerts();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError("Reconciliation WF post processing error: " + ex.Message, ex);
                // Unlike Activate, this path rethrows the error after logging it, so the caller
                // sees the failure.
                throw;
            }
            finally
            {
                // The finally block runs on success and on failure, so the flag and the mutex are
                // never left held after an error; the release happens on the same thread that
                // acquired the mutex, as ReleaseMutex requires.
                _isRunning = false;
                mutex.ReleaseMutex();
                LogHelper.LogInfo("Reconciliation WF post processing finished");
            }
        }

        public void RunWorkflow()
        {
            var manager
                = new ReconciliationWorkflowManager(
                    new ReconciliationParam
                    {
                        FullScope = false,
                    });
            manager.RunWorkflow();
        }

        /// <summary>
        /// Returns true when the helper acquires the mutex; otherwise it logs that another run is
        /// active and returns false, so the caller skips its work.
        /// </summary>
        private static bool EnterMutex(Mutex mutex)
        {
            if (ThreadingHelper.TryEnterMutex(mutex))
            {
                return true;
            }

            LogHelper.LogInfo("Run Reconciliation Workflow: Unable to activate process. Another process is already in progress.");
            return false;
        }

        private void RunWorkflowAndReleaseMutex(Mutex mutex)
        {
            try
            {
                RunWorkflow();
            }
            catch (Exception ex)
            {
                // The full exception is logged and swallowed, so Activate never reports a failure
                // to its caller.
                LogHelper.LogError($"Exception occurred: {ex}");
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        private static void SetUnknownProcessingStateForAllProcessed()
        {
            var wfManager
                = new ReconciliationWorkflowManager(
                    new ReconciliationParam
                    {
                        FullScope = false,
                    });
            wfManager.SetUnknownProcessingStateForAllProcessed();
        }

        public bool IsAnyInstanceRunning()
        {
            return _isRunning;
        }
    }
}
