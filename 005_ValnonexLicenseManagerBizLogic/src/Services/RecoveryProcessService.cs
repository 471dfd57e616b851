/*
 * Exposes recovery and cleanup steps as worker operations, each forwarding to a singleton manager:
 * invalid-demand removal, statistics recalculation, and post-processing of deleted demands,
 * targets, licenses and software. Activate starts the object recovery pass. The nested
 * ProcessExecutionContext runs a list of parameterless delegates in order and keeps going when one
 * fails.
 */
using System;
using System.Collections.ObjectModel;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.License;
using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;
using talnerex.LicenseManager.BizLogic.Components.Processes;
using talnerex.LicenseManager.BizLogic.Components.Software;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public partial class RecoveryProcessService : IActivatable, IRecoveryWorker
    {
        public void Activate()
        {
            RecoverObjects();
        }

        /// <summary>
        /// None of these forwarding methods catches exceptions, so failures reach the caller.
        /// </summary>
        public void RemoveInvalidDemands()
        {
            RecoveryObjectsManager.Instance.RemoveInvalidDemands();
        }

        public void RecalculateStatistics()
        {
            RecoveryObjectsManager.Instance.RecalculateLCMObjectStatistics();
        }

        public void CleanupDeletedDemands()
        {
            LicenseDemandManager.Instance.StartPostProcessDeletedDemands();
        }

        public void CleanupDeletedTargets()
        {
            LicenseDemandManager.Instance.StartPostProcessDeletedTargets();
        }

        public void CleanupDeletedLicenses()
        {
            talnerex.LicenseManager.BizLogic.Components.License.LicenseManager.Instance.StartPostProcessDeletedLicenses();
        }

        public void CleanupDeletedSoftware()
        {
            SoftwareManager.Instance.StartPostProcessDeletedSoftware();
        }

        #region Inner class: ProcessExecutionContext

        private delegate void ActivateProcess();
        private class ProcessExecutionContext
        {
            private Collection<ActivateProcess> _list;
            /// <summary>
            /// The collection is created on first access, so Items is never null and Run on an
            /// empty context does nothing.
            /// </summary>
            public Collection<ActivateProcess> Items => _list ?? (_list = new Collection<ActivateProcess>());

            public void Run()
            {
                // Delegates run in insertion order; an exception is logged with the failing
                // delegate's method name, and the loop moves on to the next delegate.
                foreach (var p in Items)
                {
                    try
                    {
                        p.Invoke();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("Exception occurred during executing recovery process '{0}': {1}", p.Method.Name, ex));
                    }
                }
            }
        }
        #endregion
    }
}
