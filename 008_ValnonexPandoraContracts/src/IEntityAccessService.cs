using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Throws when the current user may not read the object.
    /// </summary>
    public interface IEntityAccessService
    {
        void CheckEntityAccess(Guid typeId, Guid objectId);
    }
}
