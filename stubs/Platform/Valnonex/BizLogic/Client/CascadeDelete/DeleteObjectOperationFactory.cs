// Stand-in for the application platform: prepares delete operations.
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public static class DeleteObjectOperationFactory
    {
        /// <summary>A delete of the objects; <paramref name="deleteObject"/> (type ID, object ID) deletes each object.</summary>
        public static DeleteObjectOperation Get(IDependencyResolver resolver, IList<DeleteObjectInfo> objects, string extraParams, Action<Guid, Guid> deleteObject) =>
            new DeleteObjectOperation(objects, extraParams, deleteObject);
    }
}
