using System.Linq;
using Valnonex.Pandora.Contracts.Workspace;

namespace Valnonex.Pandora.BizLogic.Workspace
{
    public partial class WorkspaceService
    {
        /// <summary>The activated workspaces, cached until <see cref="ClearCache"/>.</summary>
        public WorkspaceInfo[] GetWorkspaceItems() =>
            _workspaceItemsCache.AddOrGetExisting(WorkspaceItemsCacheKey, () => _workspaceRepository.GetWorkspaces().Where(w => w.Activated).ToArray());
    }
}
