/*
 * Describes one object considered for deletion: its entity, type and id, plus flags for blocking,
 * skipping, being a fragment and being hidden in the dialog.
 */
using System;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class DeleteEntityObjectInfo
    {
        public string Entity { get; set; }
        public Guid EntityTypeId { get; set; }
        public Guid Id { get; set; }
        public bool BlockDelete { get; set; }
        public bool IsFragment { get; set; }
        public bool SkipDelete { get; set; }
        public bool HideInDialog { get; set; }
    }
}
