/*
 * Runs the fingerprint-to-software assignment through the FingerprintAssignmentManager singleton,
 * guarded by a named mutex whose name comes from Constants.FingerprintAssignmentGlobalSyncName.
 * When the mutex cannot be taken, the call logs an info message and returns without running.
 * Otherwise any exception from the assignment is logged as an error, and the mutex is released
 * afterwards.
 */
using System;
using System.Threading;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class FingerprintAssignmentService : IFingerprintAssignmentWorker
    {
        public void AssignFingerprintsToSoftware()
        {
            using (var mutex = new Mutex(false, Constants.FingerprintAssignmentGlobalSyncName))
            {
                if (!ThreadingHelper.TryEnterMutex(mutex))
                {
                    LogHelper.LogInfo("Fingerprint Assignment: Unable to activate process. Another assignment or import process is already in progress.");
                    return;
                }

                try
                {
                    FingerprintAssignmentManager.Instance.Execute();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError($"Exception occurred in worker IFingerprintAssignmentWorker.AssignFingerprintsToSoftware {exception}");
                }

                mutex.ReleaseMutex();
            }
        }
    }
}
