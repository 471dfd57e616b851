namespace Valnonex.LicenseManager.BizLogic.Services
{
    using System;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.LicenseManager.BizLogic.Repository;

    /// <summary>
    /// The catalogue (LIS) data update process as the engine keeps it in its storage (key LisUpdateProcessInfo):
    /// running while it has no finish date.
    /// </summary>
    public class LisUpdateWorkerService : ILisUpdateWorker
    {
        public const string StorageKey = "LisUpdateProcessInfo";

        public ProcessInfo GetProgress()
        {
            var process = Stored();
            return process != null && process.FinishDate == DateTime.MinValue ? process : null;
        }

        public ProcessInfo GetLastResult()
        {
            var process = Stored();
            return process != null && process.FinishDate != DateTime.MinValue ? process : null;
        }

        private static ProcessInfo Stored() => (ProcessInfo)StorageHelper.GetInfo(StorageKey, typeof(ProcessInfo));
    }
}
