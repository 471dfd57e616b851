// Stand-in for the application platform: the objects of one cascade delete, handed to the delete behaviours.
using System.Collections.Generic;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class DeleteObjectsOperationExecutionContext
    {
        public DeleteObjectsOperationExecutionContext(IList<DeleteObjectInfo> deleteObjects)
        {
            DeleteObjects = deleteObjects;
        }

        /// <summary>Every object of the delete: the selected ones and those found related.</summary>
        public IList<DeleteObjectInfo> DeleteObjects { get; }

        /// <summary>Objects the delete behaviours added to the deletion (null: none).</summary>
        public IList<DeleteObjectInfo> RelatedObjects { get; set; }

        /// <summary>The options the delete dialog's extension passed (JSON), or null.</summary>
        public string ExtensionDialogParams { get; set; }
    }
}
