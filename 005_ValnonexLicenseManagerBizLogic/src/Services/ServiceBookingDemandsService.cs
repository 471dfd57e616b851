/*
 * Runs one pass of service booking demand processing under a named system mutex, so only one
 * process at a time removes invalid demands, creates new ones and approves them through the shared
 * ServiceBookingDemandsManager instance.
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
    public class ServiceBookingDemandsService : IServiceBookingDemandsWorker, IActivatable
    {
        /// <summary>
        /// Every process opening a mutex with this name contends for the same lock.
        /// </summary>
        public static string GlobalSyncName = @"Global\A9C6888F-ADA7-484B-B5CA-1021B2BFE498";
        public void CreateDemands()
        {
            ServiceBookingDemandsManager.Instance.CreateDemands();
        }

        public void RemoveInvalidDemands()
        {
            ServiceBookingDemandsManager.Instance.RemoveInvalidDemands();
        }

        public void ApproveDemands()
        {
            ServiceBookingDemandsManager.Instance.ApproveDemands();
        }

        public void Activate()
        {
            using (var mutex = new Mutex(false, GlobalSyncName))
            {
                // When the mutex is not obtained, nothing runs and only an info message is logged.
                if (ThreadingHelper.TryEnterMutex(mutex))
                {
                    try
                    {
                        // Invalid demands are removed first, new ones created next, and approval
                        // always runs last.
                        RemoveInvalidDemands();
                        CreateDemands();
                        ApproveDemands();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(string.Format("Exception occurred: {0}", e));
                    }
                    // Also reached after a failed step, since the catch logs and swallows the
                    // exception, freeing the mutex for the next run.
                    mutex.ReleaseMutex();
                }
                else
                {
                    LogHelper.LogInfo(
                        "Service Booking Demand Processor: Unable to activate process. Another process is already in progress.");
                }
            }
        }
    }
}
