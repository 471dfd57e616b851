using System;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Services.Workflow;
using Valnonex.Workflows.Contracts.Bookmark;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public class WorkflowBookmark : IWorkflowBookmark, IWorkflowBookmarkService
	{
		private readonly ILog _log;
		private readonly IBookmarkRepository _bookmarkRepository;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bookmarkRepository">Bookmark repository</param>
        /// <param name="log">Log</param>
		public WorkflowBookmark(IBookmarkRepository bookmarkRepository, ILog log)
		{
			_bookmarkRepository = bookmarkRepository;
			_log = log;
		}

		/// <summary>
		/// Method to close of the Workflow Bookmark (set the active state to close)
		/// </summary>
		/// <param name="bookmarkId">The Workflow Bookmark ID</param>
		/// <param name="inputData">The input data to resume the workflow</param>
		public void CloseBookmark(Guid bookmarkId, string inputData)
		{
			ResumeBookmark(WorkflowBookmarkState.Closed, bookmarkId, inputData);
		}

		/// <summary>
		/// Method to cancel of the Workflow Bookmark (set the active state to cancelled)
		/// </summary>
		/// <param name="bookmarkId">The Workflow Bookmark ID</param>
		public void CancelBookmark(Guid bookmarkId)
		{
			ResumeBookmark(WorkflowBookmarkState.Cancelled, bookmarkId, null);
		}

		/// <summary>
		/// All Workflow Bookmark resume action (method to set the active state to closed or cancelled)
        /// And set resume data to the workflow process
		/// </summary>
		/// <param name="newState">The new Bookmark state </param>
		/// <param name="bookmarkId">The Workflow Bookmark ID</param>
		/// <param name="inputData">The input data to resume the workflow</param>
		private void ResumeBookmark(WorkflowBookmarkState newState, Guid bookmarkId, object inputData)
		{
            var bookmarkInfo = _bookmarkRepository.GetBookmarkInfo(bookmarkId);

            // A bookmark that is no longer active only logs a warning. Repeated close or cancel
            // calls therefore return quietly.
            if (bookmarkInfo.State != BookmarkState.Active)
            {
				_log.Warning("The Bookmark '{0}' is inactive (state = {1}) and cannot be resumed", bookmarkId, bookmarkInfo.State);
                return;
            }

			_log.Debug("Closing/Resuming of the Workflow Bookmark with ID = '{0}' starting", bookmarkId);

            // The new state is stored before the workflow is resumed. If the resume throws,
            // nothing here reverts it.
            _bookmarkRepository.UpdateState(bookmarkId, newState);

            var bookmarkIdString = bookmarkId.ToString();
			// Cancel passes null, which reaches the workflow as a null string.
			var inputDataString = inputData != null ? inputData.ToString() : null;

			var factory = new WorkflowFactoryAsync(bookmarkInfo.WorkflowName);
			factory.ResumeWorkflow(bookmarkInfo.InstanceId, bookmarkInfo.ProcessId, bookmarkIdString, inputDataString);

			_log.Debug("Workflow Bookmark with ID = '{0}' was successfully resummed", bookmarkId);
		}

		/// <summary>
        /// Method to create a Workflow Bookmark
		/// </summary>
        /// <param name="task">The DTO type of a Workflow Bookmark</param>
        /// <returns>The ID of created Workflow Bookmark</returns>
		public Guid CreateBookmark(Valnonex.ServiceRepository.Contracts.DataContracts.CreateWorkflowBookmarkInfo task)
		{
			if (task == null) throw new ArgumentNullException("task");

			var bookmarkId = _bookmarkRepository.Create(new Valnonex.Workflows.Contracts.Bookmark.CreateWorkflowBookmarkInfo
			{
				Key = task.Key,
				Description = task.Description,
				ExternalObjectId = task.ExternalObjectId,
				SchemaType = task.SchemaType,
				ExternalSystemUrl = task.ExternalSystemUrl,
				Summary = task.Summary,
				WorkflowProcessInstanceId = task.WorkflowProcessInstanceId
			});

		    // An empty ID from the repository is reported as an unknown external object.
		    if (bookmarkId == Guid.Empty)
		    {
				throw new ArgumentException(LocalizationHelper.GetResourceString(typeof(WorkflowBookmark), "ExternalObjectDoesNotExist",
		            task.ExternalObjectId));
		    }

            return bookmarkId;
		}

        public BookmarkGetInfo[] GetBookmarks(Guid instanceId)
		{
            return _bookmarkRepository.GetBookmarks(instanceId);
		}

		public void FinaliseBookmarkResuming(Guid bookmarkId)
		{
			_bookmarkRepository.FinalizeBookmarkResuming(bookmarkId);
		}

		public void TerminateInstanceOpenBookmarks(Guid workflowInstanceId)
		{
			_bookmarkRepository.TerminateInstanceOpenBookmarks(workflowInstanceId);
		}

		/// <summary>
		/// Accepts any input. The data is converted with ToString before the workflow is resumed.
		/// </summary>
		public void CloseBookmark(Guid bookmarkId, object inputData)
        {
            ResumeBookmark(WorkflowBookmarkState.Closed, bookmarkId, inputData);
        }

        public Guid[] GetObjectsActiveBookmark(Guid[] objectIds)
        {
            return _bookmarkRepository.GetObjectsActiveBookmark(objectIds);
        }

		public void CloseObjectRelatedBookmarks(Guid objectId, string inputData = null)
		{
			// An empty object ID is ignored without logging.
			if (objectId == Guid.Empty)
				return;

			_log.Info("Resuming related workflows for Object {0}", objectId);

			var bookmarks = this.GetObjectsActiveBookmark(new[] { objectId });
			// Bookmarks are closed one by one. An exception from one of them stops the rest.
			foreach (var bookmarkId in bookmarks)
			{
				this.CloseBookmark(bookmarkId, inputData);
			}
		}
	}
}
