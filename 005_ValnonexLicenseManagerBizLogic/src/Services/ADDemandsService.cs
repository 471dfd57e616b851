/*
 * Runs AD demand processing under a named mutex in the Global namespace, so that only one holder
 * across processes and sessions runs it at a time. Activate tries to take the mutex, and on
 * success it first removes invalid AD demands and then creates demands from AD, both through the
 * ADDemandsManager singleton. If the mutex is already held, the run is skipped and an info message
 * is logged instead. Exceptions from either step are logged as errors and not rethrown, and the
 * mutex is then released.
 */
using System;
using System.Threading;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;


namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// Service, which process the AD demands in Pandora.
    /// </summary>
    public class ADDemandsService : IADDemandsWorker, IActivatable
    {
        #region methods

        public void RemoveInvalidADDemands()
        {
            ADDemandsManager.Instance.RemoveInvalidDemands();
        }

        public void CreateDemandsFromAD()
        {
            ADDemandsManager.Instance.CreateDemands();
        }
        
        public void Activate()
        {
            using (var mutex = new Mutex(false, GlodalSyncName))
            {
                if (ThreadingHelper.TryEnterMutex(mutex))
                {
                    try
                    {
                        RemoveInvalidADDemands();
                        CreateDemandsFromAD();
                    }
                    catch (Exception exception)
                    {
                        LogHelper.WriteLog($"Exception occurred: {exception}", LogType.Error);
                    }

                    mutex.ReleaseMutex();
                }
                else
                    LogHelper.WriteLog("AD Demand Processor: Unable to activate process. Another process is already in progress.",
                                       LogType.Info);
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Global mutex of the process.
        /// </summary>
        public static string GlodalSyncName = "Global\\44862186-8F9E-459d-952C-29DD060F9785";

        #endregion
    }
}
