/*
 * Groups the ids of objects marked for deletion under one entity, main class name and entity type.
 */
using System;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class DeleteEntityObjectInfoGroupedByEntity
    {
        public string Entity { get; set; }
        public string MainClassName { get; set; }
        public Guid EntityTypeId { get; set; }
        public Guid[] ObjectIds { get; set; }
    }
}
