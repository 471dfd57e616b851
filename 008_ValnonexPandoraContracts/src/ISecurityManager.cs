/*
 * Reads operation permissions for an entity type name and resets the security of a role.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Security related functions.
    /// </summary>
    public interface ISecurityManager
    {
        EntityOperationPermissions GetPermissions(string typeName);
        void ResetRoleSecurity(Guid roleId, bool isRemove);
    }
}
