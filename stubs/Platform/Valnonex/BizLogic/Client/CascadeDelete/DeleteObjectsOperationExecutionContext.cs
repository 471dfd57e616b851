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
    }
}
