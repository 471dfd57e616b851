/*
 * Declares reading and writing a role's permissions, and copying its settings under a name into
 * ObjectInfo, with the same signature as IRoleSecurityGateway.CopySettings.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security
{
    public interface IUserRoleService
    {
        UserRolePermissions GetPermissions(UserRolePermissionsRequest permissionsRequest);
        void SetPermissions(UserRolePermissions rolePermissions);
        ObjectInfo CopySettings(Guid roleObjectId, string name);
    }
}
