// Stand-in for the application platform.
using System;
using System.Data;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Data of one object or list in its smallest transfer form.</summary>
    public class MinimalEntity
    {
        /// <summary>The object's class tables (one DataTable per class, named after it).</summary>
        public DataSet Data { get; set; } = new DataSet();

        /// <summary>The table of one class (null when the entity has none).</summary>
        public DataTable GeDataTable(string className) => Data.Tables[className];
    }
}
