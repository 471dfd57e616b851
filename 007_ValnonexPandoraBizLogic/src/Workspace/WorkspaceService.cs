/*
 * Answers questions about the caller's current workspace: its Guid from the request header, its
 * record, the roles that own it and whether it is public. Each query falls back to the request
 * header when no id is passed, and Guid.Empty stands for "no workspace". GetWorkspaceById searches
 * the list returned by GetWorkspaceItems, and ClearCache drops the single cached workspace list
 * entry.
 */
using System;
using System.Linq;

using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts.User;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.WebApi.Contracts;

using talnerex.SPS.Utility.GlobalConfiguration;
using static System.Array;

namespace Valnonex.Pandora.BizLogic.Workspace
{
    public partial class WorkspaceService : IWorkspaceService
    {
        private readonly IWorkspaceRepository _workspaceRepository;
        private readonly IRequestPropertiesProvider _requestPropertiesProvider;
        /// <summary>
        /// Cache created under the name "WorkspaceItemsCache". ClearCache removes its entry stored
        /// under WorkspaceItemsCacheKey.
        /// </summary>
        private readonly ICollectionCache<string, WorkspaceInfo[]> _workspaceItemsCache;

        public WorkspaceService(ICacheProvider cacheProvider, IWorkspaceRepository workspaceRepository, IRequestPropertiesProvider requestPropertiesProvider)
        {
            _workspaceRepository = workspaceRepository;
            _requestPropertiesProvider = requestPropertiesProvider;
            _workspaceItemsCache = cacheProvider.Create<string, WorkspaceInfo[]>("WorkspaceItemsCache");
        }

        private static ServiceDeskConfigurationInfo ServiceDeskConfiguration =>
            GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

        private const string WorkspaceItemsCacheKey = "WorkspaceItems";
        private const string WorkspaceHeaderIdentifier = "mx-user-current-workspace";

        /// <summary>
        /// Returns the first workspace whose Id matches, or null if none matches.
        /// </summary>
        public WorkspaceInfo GetWorkspaceById(Guid id) => GetWorkspaceItems().FirstOrDefault(w=>w.Id == id);

        public Guid GetWorkspaceIdFromUserRequest()
        {
            if (!ServiceDeskConfiguration.EnableWorkspaces)
            {
                return Guid.Empty;
            }
            string header = _requestPropertiesProvider.GetHeader(WorkspaceHeaderIdentifier);
            // A missing or malformed header also gives Guid.Empty, so callers cannot tell it apart
            // from workspaces being disabled.
            return header != null && Guid.TryParse(header, out Guid id) ? id : Guid.Empty;
        }

        public IUserOwnership GetWorkspaceOwnership(Guid? id = null)
        {
            // An explicit id overrides the header, including an explicit Guid.Empty, which yields
            // null.
            Guid workspaceId = id ?? GetWorkspaceIdFromUserRequest();
            if (workspaceId == Guid.Empty)
            {
                //there is no workspace in request
                return null;
            }
            var workspace = GetWorkspaceById(workspaceId);
            // An unknown workspace, or one with no roles, has no ownership and returns null.
            // Otherwise the roles are converted to strings in a UserData.
            if (workspace?.Roles != null && workspace.Roles.Length > 0)
            {
                return 
                    new UserData
                    {
                        Roles = ConvertAll(workspace.Roles, r => r.ToString())
                    };
            }
            return null;
        }

        public bool IsWorkspacePublic(Guid? id = null)
        {
            Guid workspaceId = id ?? GetWorkspaceIdFromUserRequest();
            if (workspaceId == Guid.Empty)
            {
                // there is no workspace in request
                return true;
            }
            var workspace = GetWorkspaceById(workspaceId);
            // An id that matches no workspace gives null == Public, which is false, so unknown
            // workspaces count as not public.
            return workspace?.Visibility == WorkspaceVisibilityType.Public;
        }

        public void ClearCache()
        {
            // The null-conditional guards only a null cache reference.
            _workspaceItemsCache?.RemoveEntry(WorkspaceItemsCacheKey);
        }
    }
}
