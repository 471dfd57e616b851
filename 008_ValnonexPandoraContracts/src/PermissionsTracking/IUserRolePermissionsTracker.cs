/*
 * Declares logging of a role permissions change from the diff, together with the original and
 * current permissions.
 */
using Valnonex.Pandora.Contracts.Security;

namespace Valnonex.Pandora.Contracts.PermissionsTracking
{
    public interface IUserRolePermissionsTracker
    {
        void LogPermissionsChange(
            UserRolePermissionsDiff diff,
            UserRolePermissions originalPermissions,
            UserRolePermissions currentPermissions);

    }
}
