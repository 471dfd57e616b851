// Stand-in for the application platform: base class of the delete behaviours of a schema type.
using System;
using System.Collections.Generic;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    /// <summary>
    /// Registered for a type name (module config &lt;behavior type=".." key="TypeName"/&gt;) and run by
    /// <see cref="CascadeDeleteOperation"/>: related objects (mappers, GetRelatedObjects) join the delete,
    /// BeforeDelete, each object deleted unless CustomObjectDelete handled it, AfterDelete.
    /// </summary>
    public abstract class SchemaTypeDeleteBehavior
    {
        public virtual DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers() => Array.Empty<DeleteObjectRelatedObjectsMapper>();

        public virtual DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects) => Array.Empty<DeleteObjectInfo>();

        /// <summary>True when the behaviour deleted the object itself.</summary>
        public virtual bool CustomObjectDelete(DeleteObjectInfo deleteObject) => false;

        /// <summary>A message shown before the delete (null: none).</summary>
        public virtual string GetMessage(ICollection<DeleteObjectInfo> deletedObjects) => null;

        /// <summary>How the message is shown (None: no message).</summary>
        public virtual MessageType GetMessageType(ICollection<DeleteObjectInfo> deletedObjects) => MessageType.None;

        public virtual void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
        }

        public virtual void AfterDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
        }
    }
}
