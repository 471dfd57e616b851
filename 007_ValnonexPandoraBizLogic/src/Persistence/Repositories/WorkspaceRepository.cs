/*
 * Builds the workspace list from two queries on the workspace class: one reads workspace-role
 * pairs through the Roles attribute and groups them into a lookup by workspace, and the other
 * reads the workspace fields. The two are then joined in memory.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Reads the workspaces from class ESMWorkspaceClassBase; the roles through its n:m attribute Roles.</summary>
    public class WorkspaceRepository : IWorkspaceRepository
    {
        private readonly IDbProvider _dbProvider;

        public WorkspaceRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public WorkspaceInfo[] GetWorkspaces()
        {
            // Returns one row per workspace-role pair, and the filter drops pairs without a role.
            var roles = _dbProvider.GetUnsecureData("ESMWorkspaceClassBase", "[Expression-ObjectID] AS Id, Roles.ID AS RoleId", "Roles.ID IS NOT NULL",
                    r => (Id: r.Field<Guid>("Id"), RoleId: r.Field<Guid>("RoleId")))
                .ToLookup(r => r.Id, r => r.RoleId);
            return _dbProvider.GetUnsecureData("ESMWorkspaceClassBase", "[Expression-ObjectID] AS Id, Title, Visibility, Activated", (string)null,
                    r => new WorkspaceInfo
                    {
                        Id = r.Field<Guid>("Id"),
                        Title = r.Field<string>("Title"),
                        Visibility = r.IsNull("Visibility") ? (int?)null : Convert.ToInt32(r["Visibility"]),
                        Activated = !r.IsNull("Activated") && Convert.ToBoolean(r["Activated"]),
                    })
                .Select(w => { w.Roles = roles[w.Id].ToArray(); return w; })
                .ToArray();
        }
    }
}
