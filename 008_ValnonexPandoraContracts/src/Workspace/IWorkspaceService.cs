/*
 * Declares workspace lookup by id, reading the workspace id from the user's request, ownership and
 * public checks whose id is optional, and a cache clear.
 */
using System;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.Contracts.Workspace
{
    public interface IWorkspaceService
    {
        WorkspaceInfo GetWorkspaceById(Guid id);
        Guid GetWorkspaceIdFromUserRequest();
        IUserOwnership GetWorkspaceOwnership(Guid? id = null);
        bool IsWorkspacePublic(Guid? id = null);
        void ClearCache();
    }
}
