/*
 * Runs the inventory demand pass. Activate takes a machine-wide named mutex, removes invalid
 * demands and then creates new ones through InventoryDemandsManager. It logs any exception and
 * releases the mutex. When the mutex cannot be entered, the pass is skipped with an info log
 * entry.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Threading;
    using Valnonex.Contracts.Common.Services;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using Valnonex.LicenseManager.BizLogic.Helpers;
    using talnerex.LicenseManager.BizLogic;
    using talnerex.LicenseManager.BizLogic.Components.Processes;

    /// <summary>
    /// Makes licence demands from the inventory; one run at a time, guarded by a named mutex.
    /// </summary>
    public class InventoryDemandsService : IInventoryDemandsWorker, IActivatable
    {
        /// <summary>
        /// The Global\ prefix makes the mutex name visible across all sessions on the machine;
        /// every process that must not overlap this pass has to use the same name.
        /// </summary>
        public static string GlobalSyncName = "Global\\6C0E2B7A-3D4F-4A51-9E8B-2F1A7C5D9E31";

        public void RemoveInvalidInventoryDemands() => InventoryDemandsManager.Instance.RemoveInvalidDemands();

        public void Activate()
        {
            using (var mutex = new Mutex(false, GlobalSyncName))
            {
                if (!ThreadingHelper.TryEnterMutex(mutex))
                {
                    LogHelper.LogInfo("Inventory Demand Processor: Unable to activate process. Another process is already in progress.");
                    return;
                }

                try
                {
                    // Invalid demands are removed before new ones are created, so the creation
                    // step works on the cleaned set.
                    RemoveInvalidInventoryDemands();
                    InventoryDemandsManager.Instance.CreateDemands();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError($"Exception occurred: {exception}");
                }
                finally
                {
                    // Reached only after TryEnterMutex succeeded; the early return above skips
                    // this, so a mutex that was never taken is never released.
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
