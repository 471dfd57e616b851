// Stand-in for the application platform: the workflow engine's store of bookmarks.
using System;

namespace Valnonex.Workflows.Contracts.Bookmark
{
    public interface IBookmarkRepository
    {
        /// <summary>Creates an open bookmark; Guid.Empty when the external object does not exist.</summary>
        Guid Create(CreateWorkflowBookmarkInfo info);
        /// <summary>The bookmark; throws when there is none.</summary>
        BookmarkInfo GetBookmarkInfo(Guid bookmarkId);
        void UpdateState(Guid bookmarkId, WorkflowBookmarkState state);
        BookmarkGetInfo[] GetBookmarks(Guid instanceId);
        /// <summary>Marks a resumed bookmark as done.</summary>
        void FinalizeBookmarkResuming(Guid bookmarkId);
        /// <summary>Terminates the instance's open bookmarks.</summary>
        void TerminateInstanceOpenBookmarks(Guid instanceId);
        /// <summary>The open bookmarks waiting on any of the objects.</summary>
        Guid[] GetObjectsActiveBookmark(Guid[] objectIds);
    }
}
