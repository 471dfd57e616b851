// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Help description of a table: its name and columns (and the list operation serving it).</summary>
    public class TableInfo
    {
        public string Name { get; set; }
    
        public ColumnInfo[] Columns { get; set; }

        public Guid OperationId { get; set; }

        public string SubCollection { get; set; }

        public Guid Tag { get; set; }

        public string Title { get; set; }

        public string Documentation { get; set; }

        /// <summary>True for a class an object can hold several rows of.</summary>
        public bool IsArray { get; set; }
    }
}
