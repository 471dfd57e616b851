/*
 * Returns the evaluation of a pending delete: the object ids, the main and related objects grouped
 * by entity, an operation hash, and a message with its type code.
 */
using System;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class DeleteEvaluationResultGroupedByEntity
    {
        public int OperationHash { get; set; }
        public Guid[] ObjectIds { get; set; }
        public DeleteEntityObjectInfoGroupedByEntity[] MainObjects { get; set; }
        public DeleteEntityObjectInfoGroupedByEntity[] RelatedObjects { get; set; }
        public string Message { get; set; }
        public int MessageType { get; set; }
    }
}
