// Stand-in for the application platform: a prepared delete of objects (with the ones their behaviours take along).
using System;
using System.Collections.Generic;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class DeleteObjectOperation
    {
        private readonly IList<DeleteObjectInfo> _objects;
        private readonly string _extraParams;
        private readonly Action<Guid, Guid> _deleteObject;

        public DeleteObjectOperation(IList<DeleteObjectInfo> objects, string extraParams, Action<Guid, Guid> deleteObject)
        {
            _objects = objects ?? throw new ArgumentNullException(nameof(objects));
            _extraParams = extraParams;
            _deleteObject = deleteObject;
        }

        /// <summary>0 until the delete has run, then 100.</summary>
        public int ProgressPercentage { get; private set; }

        /// <summary>The objects deleted by the last run.</summary>
        public IList<DeleteObjectInfo> DeletedObjects { get; private set; }

        public void Execute()
        {
            DeletedObjects = CascadeDeleteOperation.Execute(_objects, _extraParams, _deleteObject);
            ProgressPercentage = 100;
        }
    }
}
