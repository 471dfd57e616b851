namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    using talnerex.LicenseManager.BizLogic.Repository;

    /// <summary>
    /// The worker of the catalogue (LIS) data update: its running and its last process.
    /// </summary>
    public interface ILisUpdateWorker
    {
        /// <summary>The running update, or null when none runs.</summary>
        ProcessInfo GetProgress();

        /// <summary>The last finished update, or null when none ran.</summary>
        ProcessInfo GetLastResult();
    }
}
