namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Keeps the list of custom workspace paths.
    /// </summary>
    public interface ICustomWorkspaceService
    {
        /// <summary>
        /// Reloads the paths that CustomWorkspaces returns.
        /// </summary>
        void ReReadCustomWorkspaces();
        /// <summary>
        /// Returns list of custom workspace paths
        /// </summary>
        string[] CustomWorkspaces { get; }
    }
}
