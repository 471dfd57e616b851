using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>
    /// The stored background operations that users see with their progress.
    /// </summary>
    public interface IAsyncOperationRepository
    {
        Guid Start(string name, string statusDetails, string cancellationUrl, Guid initiatorUserId);

        Guid Start(string name, string statusDetails, string cancellationUrl, List<Guid> allowedRoles);

        void Update(Guid id, string statusDetails, int percentage);

        void Delete(Guid id);
    }
}
