using Valnonex.Contracts.Platform.Data;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// Cleanup class for deletion of failed workflow instances
    /// </summary>
    public class CleanUpFailedWorkflows: ICleanUpObsoleteObjectsEngine
    {
        /// <summary>
        /// Performs the cleanup.
        /// </summary>
        /// <param name="expirationDays">The expiration days.</param>
        public void CleanUp(int expirationDays)
        {
            // A new manager per run; failed states are chosen inside the manager.
            var manager = new WorkflowHistoryManager();
            manager.CleanFailedHistory(expirationDays);
        }
    }
}
