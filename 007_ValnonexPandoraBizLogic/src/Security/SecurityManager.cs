using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Security
{
    /// <summary>
    /// The signed-in user's rights on an object type: an administrator has all; any other user has a right when one of
    /// the roles (SPSSecurityClassRole IDs) grants it in the role's type rule (PLSCTypeRule of the role object: access &gt; 0).
    /// </summary>
    public class SecurityManager : ISecurityManager
    {
        private readonly IPandoraUserProfile _userProfile;
        private readonly IDbProvider _dbProvider;

        public SecurityManager(IPandoraUserProfile userProfile, IDbProvider dbProvider)
        {
            _userProfile = userProfile;
            _dbProvider = dbProvider;
        }

        public EntityOperationPermissions GetPermissions(string typeName)
        {
            if (_userProfile.IsAdmin)
            {
                return new EntityOperationPermissions { EntityName = typeName, CanRead = true, CanEdit = true, CanCreate = true, CanDelete = true };
            }
            var roles = (_userProfile.Roles ?? new string[0]).Select(r => Guid.TryParse(r, out var id) ? id : Guid.Empty).Where(id => id != Guid.Empty).ToArray();
            var rules = roles.Length == 0
                ? new DataRow[0]
                : _dbProvider.ExecuteQuery("SELECT r.ReadAccess, r.WriteAccess, r.CreateAccess, r.DeleteAccess FROM PLSCTypeRule r " +
                                           "JOIN SPSSecurityClassRole c ON c.[Expression-ObjectID] = r.[Expression-ObjectID] " +
                                           $"WHERE r.TypeID = @type AND c.ID IN ({string.Join(", ", roles.Select((_, i) => "@r" + i))})",
                        new[] { ("@type", (object)_dbProvider.TypeGetIdFromName(typeName)) }.Concat(roles.Select((r, i) => ("@r" + i, (object)r))).ToArray())
                    .Rows.Cast<DataRow>().ToArray();
            bool Granted(string column) => rules.Any(r => !r.IsNull(column) && Convert.ToInt32(r[column]) > 0);
            return new EntityOperationPermissions
            {
                EntityName = typeName, CanRead = Granted("ReadAccess"), CanEdit = Granted("WriteAccess"), CanCreate = Granted("CreateAccess"), CanDelete = Granted("DeleteAccess"),
            };
        }

        /// <summary>Removes the role's type rules, so it grants nothing (whether the role is reset or being removed).</summary>
        public void ResetRoleSecurity(Guid roleId, bool isRemove) =>
            _dbProvider.ExecuteQuery("DELETE FROM PLSCTypeRule WHERE [Expression-ObjectID] = @role", ("@role", roleId));
    }
}
