// Stand-in for the application platform: a bookmark with the workflow instance it resumes.
using System;

namespace Valnonex.Workflows.Contracts.Bookmark
{
    public class BookmarkInfo
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public Guid ProcessId { get; set; }
        public string WorkflowName { get; set; }
        public WorkflowBookmarkState BookmarkState { get; set; }
        /// <summary>Active while the bookmark is open.</summary>
        public BookmarkState State => BookmarkState == WorkflowBookmarkState.Open ? Bookmark.BookmarkState.Active : Bookmark.BookmarkState.Inactive;
    }
}
