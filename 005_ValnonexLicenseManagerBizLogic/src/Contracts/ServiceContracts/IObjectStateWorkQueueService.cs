using Valnonex.Contracts.LicenseManagement.DataContracts;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The queue of objects whose licence state is to be recalculated.
    /// </summary>
    public interface IObjectStateWorkQueueService
    {
        ProcessStatistics GetStatistics();
    }
}
