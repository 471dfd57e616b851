/*
 * Processes imported licenses with a new ImportedLicensesProcessor per run, guarded by a named
 * mutex in the Global namespace. Activate first calls EnterMutex, which logs an info message and
 * returns false when the mutex cannot be taken. Only after success does Activate call
 * ProcessLicensesAndReleaseMutex. That method logs the start, runs the import, logs any exception
 * as an error and releases the mutex in a finally block.
 */
using System;
using System.Threading;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Common;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class ImportedLicensesService : IImportedLicensesWorker, IActivatable
    {
        #region methods

        public void ProcessLicenses()
        {
            var importer = new ImportedLicensesProcessor();
            importer.Execute();
        }

        public void Activate()
        {
            using (var mutex = new Mutex(false, GlodalSyncName))
            {
                if (!EnterMutex(mutex))
                    return;

                ProcessLicensesAndReleaseMutex(mutex);
            }
        }

        /// <summary>
        /// The calling thread must own the mutex, because Mutex.ReleaseMutex throws when it does
        /// not; Activate keeps this rule by calling this method only after EnterMutex returned
        /// true.
        /// </summary>
        private void ProcessLicensesAndReleaseMutex(Mutex mutex)
        {
            try
            {
                LogHelper.WriteLog("Imported Licenses Processor: Activating process ...", LogType.Info);
                ProcessLicenses();
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog($"Exception occurred: {exception}", LogType.Error);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        private static bool EnterMutex(Mutex mutex)
        {
            if (ThreadingHelper.TryEnterMutex(mutex))
                return true;

            LogHelper.WriteLog(
                "Imported Licenses Processor: Unable to activate process. Another process is already in progress.",
                LogType.Info);

            return false;
        }

        #endregion

        #region variables

        /// <summary>
        /// Global mutex of the process.
        /// </summary>
        public static string GlodalSyncName = "Global\\6E33EF6E-1143-42AB-9ECF-44E366ADDBB8";

        #endregion
    }
}
