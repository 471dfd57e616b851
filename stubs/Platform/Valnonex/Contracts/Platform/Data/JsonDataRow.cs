// Stand-in for the application platform.
using System;
using System.Collections.Generic;
namespace Valnonex.Contracts.Platform.Data
{
    /// <summary>One row of a query result, column name to value.</summary>
    public class JsonDataRow
    {
        public JsonDataRowValues Row { get; set; } = new JsonDataRowValues();
    }

    /// <summary>Column values by name (case-insensitive); a missing or DB null value counts as null.</summary>
    public class JsonDataRowValues : Dictionary<string, object>
    {
        public JsonDataRowValues()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public bool IsNull(string column)
        {
            return !TryGetValue(column, out object value) || value == null || value is DBNull;
        }
    }
}
