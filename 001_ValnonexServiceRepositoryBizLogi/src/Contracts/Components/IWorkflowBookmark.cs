/*
 * Declares the handling of workflow bookmarks. It covers creating one, closing it with input as
 * text or as an object, and cancelling it. It also covers finishing its resumption, listing an
 * instance's bookmarks, terminating an instance's open ones, and finding or closing the active
 * bookmarks of objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Workflows.Contracts.Bookmark;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.Components
{
    public interface IWorkflowBookmark
    {
        void CloseBookmark(Guid bookmarkId, string inputData);
        void CancelBookmark(Guid bookmarkId);
        Guid CreateBookmark(Valnonex.ServiceRepository.Contracts.DataContracts.CreateWorkflowBookmarkInfo task);
        BookmarkGetInfo[] GetBookmarks(Guid instanceId);
        void FinaliseBookmarkResuming(Guid bookmarkId);
        void TerminateInstanceOpenBookmarks(Guid workflowInstanceId);
        void CloseBookmark(Guid bookmarkId, object inputData);
        Guid[] GetObjectsActiveBookmark(Guid[] objectIds);
        void CloseObjectRelatedBookmarks(Guid objectId, string inputData = null);
    }
}
