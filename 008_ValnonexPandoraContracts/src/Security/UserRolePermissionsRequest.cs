/*
 * Identifies a role by its object id for a permissions request.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security
{
    public class UserRolePermissionsRequest
    {
        public Guid RoleObjectId { get; set; }
    }
}
