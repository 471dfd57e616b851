using System;
using System.Collections.Generic;
using Valnonex.Contracts.Common;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The stored background operations users follow, with their progress.</summary>
    public interface IAsyncOperationRepository
    {
        Guid Start(string name, string statusDetails, string cancellationUrl, Guid initiatorUserId);

        /// <summary>Starts an operation shared with the roles instead of one user.</summary>
        Guid Start(string name, string statusDetails, string cancellationUrl, List<Guid> allowedRoles);

        /// <summary>Sets the details and the percentage; at 100 the operation is finished.</summary>
        void Update(Guid id, string statusDetails, int percentage);

        void Delete(Guid id);

        void ChangeStatus(Guid id, Guid userId, AsyncOperationStatus status);

        /// <summary>The operations the user started.</summary>
        IEnumerable<BackgroundProcess> GetOperations(Guid userId);

        /// <summary>The operations shared with any of the roles.</summary>
        IEnumerable<BackgroundProcess> GetOperationsByRoles(List<Guid> roleIds);

        /// <summary>Removes the operations finished more than a day ago.</summary>
        void CleanupProcesses();
    }
}
