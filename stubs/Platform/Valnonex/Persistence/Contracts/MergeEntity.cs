// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>One change between two versions of an object's data: a value of a row of a class table, or a row added or removed.</summary>
    public class MergeEntity
    {
        public MergeOperation Operation { get; set; }

        /// <summary>The class table.</summary>
        public string Table { get; set; }

        /// <summary>The row's ID (Guid.Empty for a table's only row without ID).</summary>
        public Guid RowId { get; set; }

        /// <summary>The column (null for a row added or removed).</summary>
        public string Column { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }
}
