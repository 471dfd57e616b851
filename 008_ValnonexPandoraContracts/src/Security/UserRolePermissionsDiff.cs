/*
 * Reports a role's change state: HasChanges is stored rather than computed from the Changes
 * dictionary keyed by string.
 */
using Valnonex.Pandora.Contracts.ObjectsDiff;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Security
{
    public class UserRolePermissionsDiff : IObjectDiff
    {
        public Guid RoleId { get; set; }
        public Guid RoleObjectId { get; set; }
        public bool HasChanges { get; set; }
        public System.Collections.Generic.Dictionary<string, object> Changes { get; set; }
    }
}
