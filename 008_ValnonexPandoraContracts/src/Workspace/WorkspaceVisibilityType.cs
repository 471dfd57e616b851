namespace Valnonex.Pandora.Contracts.Workspace
{
    /// <summary>
    /// The values of <see cref="WorkspaceInfo.Visibility"/>.
    /// </summary>
    public static class WorkspaceVisibilityType
    {
        public const int Private = 0;

        public const int Public = 1;
    }
}
