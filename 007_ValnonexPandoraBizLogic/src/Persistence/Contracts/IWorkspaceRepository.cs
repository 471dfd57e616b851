using Valnonex.Pandora.Contracts.Workspace;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored workspaces (ESMWorkspaceType).</summary>
    public interface IWorkspaceRepository
    {
        /// <summary>Every workspace with its roles.</summary>
        WorkspaceInfo[] GetWorkspaces();
    }
}
