// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Help description of a table: its name and columns.</summary>
    public class TableInfo
    {
        public string Name { get; set; }
    
        public string[] Columns { get; set; }
    }
}
