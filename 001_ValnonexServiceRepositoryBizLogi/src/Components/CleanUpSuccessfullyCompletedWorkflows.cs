using Valnonex.Contracts.Platform.Data;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// Cleanup class for deletion of successfully completed workflow instances
    /// </summary>
    public class CleanUpSuccessfullyCompletedWorkflows : ICleanUpObsoleteObjectsEngine
    {
        /// <summary>
        /// Performs the cleanup.
        /// </summary>
        /// <param name="expirationDays">The expiration days.</param>
        public void CleanUp(int expirationDays)
        {
            // A new manager per run; it keeps no state between calls.
            var manager = new WorkflowHistoryManager();
            manager.CleanCompletedSuccessHistory(expirationDays);
        }
    }
}
