/*
 * Exposes workflow bookmark operations by forwarding each call to an injected IWorkflowBookmark
 * component, which does all the work. The first five methods share one pattern: call the
 * component, and on any exception log it with the bookmark or instance id, then throw a
 * FaultException built from the exception's message. TerminateInstanceOpenBookmarks and
 * CloseObjectRelatedBookmarks call the component without that wrapper. The service holds no state
 * beyond the component and its logger.
 */
namespace Valnonex.ServiceRepository.BizLogic.Services
{
    using System;
    using System.ServiceModel;

    using Valnonex.Common;
    using CreateWorkflowBookmarkInfo = Valnonex.ServiceRepository.Contracts.DataContracts.CreateWorkflowBookmarkInfo;
    using Valnonex.ServiceRepository.Contracts.Components;
    using Valnonex.ServiceRepository.Contracts.DataContracts;
    using Valnonex.ServiceRepository.Contracts.Faults;
    using Valnonex.ServiceRepository.Contracts.ServiceContracts;
    using Valnonex.Workflows.Contracts.Bookmark;

    /// <summary>
    ///     The Bookmark Service. This service provides methods to:
    ///     1. Create Bookmark
    ///     2. Cancel Pending Bookmark
    ///     3. Close Bookmark by Inserting the response
    ///     4. Fetch CLOSED bookmarks, by Instance Id
    /// </summary>
    public class WorkflowBookmarkService : IWorkflowBookmarkService
    {
        /// <summary>
        /// Set once in the constructor and used by every method; the service adds no logic of its
        /// own around the component's results.
        /// </summary>
        private readonly IWorkflowBookmark _component;

        /// <summary>
        /// Each service instance gets its logger from LoggerManager when it is constructed.
        /// </summary>
        private readonly ILog _log = LoggerManager.GetLog();

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowBookmarkService"/> class.
        /// </summary>
        /// <param name="component">
        /// The Component.
        /// </param>
        public WorkflowBookmarkService(IWorkflowBookmark component)
        {
            // No null check is made, so the component is used exactly as it is passed in.
            this._component = component;
        }

        #region Methods

        ///<inheritdoc/>
        public void CloseBookmark(Guid bookmarkId, string inputData)
        {
            try
            {
                this._component.CloseBookmark(bookmarkId, inputData);
            }
            catch (Exception ex)
            {
                this._log.Error(@"Error on Closing Bookmark {0}", ex, bookmarkId);
                // Only ex.Message goes into the FaultException, so the original exception type,
                // stack trace and inner exceptions reach only the log entry written just above.
                throw new FaultException(ex.Message);
            }
        }

        ///<inheritdoc/>
        public Guid CreateBookmark(CreateWorkflowBookmarkInfo task)
        {
            try
            {
                // The Guid returned is the one produced by the component for the new bookmark.
                return this._component.CreateBookmark(task);
            }
            catch (Exception ex)
            {
                // No id is logged here because no bookmark id exists until the component returns
                // one.
                this._log.Error(@"Error on Creating Bookmark", ex);
                throw new FaultException(ex.Message);
            }
        }

        ///<inheritdoc/>
        public void CancelBookmark(Guid bookmarkId)
        {
            try
            {
                this._component.CancelBookmark(bookmarkId);
            }
            catch (Exception ex)
            {
                this._log.Error(@"Error on Cancel Bookmark {0}", ex, bookmarkId);
                throw new FaultException(ex.Message);
            }
        }

        ///<inheritdoc/>
        public void FinaliseBookmarkResuming(Guid bookmarkId)
        {
            try
            {
                this._component.FinaliseBookmarkResuming(bookmarkId);
            }
            catch (Exception ex)
            {
                this._log.Error(@"Error on Finalizing Bookmark {0}", ex, bookmarkId);
                // Follows the same log-then-fault pattern as the other wrapped methods, logging
                // the bookmark id.
                throw new FaultException(ex.Message);
            }
        }

        ///<inheritdoc/>
        public BookmarkGetInfo[] GetBookmarks(Guid instanceId)
        {
            try
            {
                return this._component.GetBookmarks(instanceId);
            }
            catch (Exception ex)
            {
                this._log.Error(@"Error on Getting Closed Bookmarks by instance id {0}", ex, instanceId);
                // Despite the log text mentioning closed bookmarks, the result is whatever array
                // the component returns for the instance.
                throw new FaultException(ex.Message);
            }
        }


        /// <summary>
        /// This method has no try/catch, so a component exception reaches the caller unchanged, is
        /// not logged here and is not converted to a FaultException.
        /// </summary>
        public void TerminateInstanceOpenBookmarks(Guid instanceId)
        {
            this._component.TerminateInstanceOpenBookmarks(instanceId);
        }

        /// <summary>
        /// The close Object Related Bookmarks
        /// </summary>
        /// <param name="objectId">
        /// The obj Id.
        /// </param>
        /// <param name="inputData">
        /// The input Data.
        /// </param>
        public void CloseObjectRelatedBookmarks(Guid objectId, string inputData = null)
        {
            // When inputData is omitted it is passed on as null; as with
            // TerminateInstanceOpenBookmarks, exceptions are not logged or wrapped.
            this._component.CloseObjectRelatedBookmarks(objectId, inputData);
        }


        #endregion
    }
}
