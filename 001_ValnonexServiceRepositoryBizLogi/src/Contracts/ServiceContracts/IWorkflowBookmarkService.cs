/*
 * Declares the bookmark lifecycle of workflow instances. This covers creation from a task, closing
 * with input, cancelling, finishing a resume, listing per instance, and bulk closing per instance
 * or per related object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Workflows.Contracts.Bookmark;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IWorkflowBookmarkService
    {
        void CloseBookmark(Guid bookmarkId, string inputData);
        Guid CreateBookmark(Valnonex.ServiceRepository.Contracts.DataContracts.CreateWorkflowBookmarkInfo task);
        void CancelBookmark(Guid bookmarkId);
        void FinaliseBookmarkResuming(Guid bookmarkId);
        BookmarkGetInfo[] GetBookmarks(Guid instanceId);
        void TerminateInstanceOpenBookmarks(Guid instanceId);
        /// <summary>
        /// inputData is optional and defaults to null.
        /// </summary>
        void CloseObjectRelatedBookmarks(Guid objectId, string inputData = null);
    }
}
