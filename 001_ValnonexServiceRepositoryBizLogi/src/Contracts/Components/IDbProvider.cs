using System;
using Valnonex.Common;

namespace Valnonex.ServiceRepository.Contracts.Components
{
    /// <summary>
    /// The repository's data access: the platform's, with single fragments of a class.
    /// </summary>
    public interface IDbProvider : Valnonex.Persistence.Contracts.IDbProvider
    {
        IDbFragment CreateFragment(Guid classId, Guid fragmentId);

        IDbFragment GetSpsFragment(Guid classId, Guid fragmentId);
    }
}
