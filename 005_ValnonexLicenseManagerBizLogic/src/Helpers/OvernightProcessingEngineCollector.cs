/*
 * Builds the ordered list of engine interface types for overnight processing. Recovery,
 * multi-tenancy and imported licenses come first. The license assignment and imported fingerprints
 * engines follow only when the mutex named by LisUpdateManager.SyncName is free. The demand
 * workers come next, and the SaaS management service comes last.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes.LisUpdate;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    internal static class OvernightProcessingEngineCollector
    {
        public static List<Type> CollectEngines()
        {
            var engines = new List<Type>
            {
                typeof(IRecoveryWorker),
                typeof(ILcmMultiTenancy),
                typeof(IImportedLicensesWorker),
            };

            AddLisEnginesIfLisIsNotRunning(engines);

            engines.Add(typeof(IInventoryDemandsWorker));
            engines.Add(typeof(IADDemandsWorker));
            engines.Add(typeof(IServiceBookingDemandsWorker));
            engines.Add(typeof(IImportedDemandsWorker));
            engines.Add(typeof(IRuleDemandsWorker));

            engines.Add(typeof(ISaaSManagementService));

            return engines;
        }

        private static void AddLisEnginesIfLisIsNotRunning(List<Type> engines)
        {
            // The named mutex is only probed: it is acquired without waiting and released right
            // after the two types are added, so this check does not keep other holders from taking
            // it later. When another holder owns the mutex, both engines are left out and the skip
            // is logged.
            using (var mutex = new Mutex(false, LisUpdateManager.SyncName))
            {
                if (!ThreadingHelper.TryEnterMutex(mutex))
                {
                    LogHelper.LogInfo("License Manager overnight processing: Unable to activate License Assignment, Imported Fingerprints, Fingerprint Assignment processes. Another process is already in progress.");
                    return;
                }
                engines.Add(typeof(ILicenseAssignmentWorker));
                engines.Add(typeof(IImportedFingerprintsWorker));
                mutex.ReleaseMutex();
            }
        }
    }
}
