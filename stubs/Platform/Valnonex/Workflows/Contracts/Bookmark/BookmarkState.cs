// Stand-in for the application platform: whether a workflow bookmark still waits.
namespace Valnonex.Workflows.Contracts.Bookmark
{
    public enum BookmarkState
    {
        Active = 0,
        Inactive = 1
    }
}
