// Stand-in for the application platform: data rows in a form the JSON serializers write as objects.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Valnonex.Common.Json
{
    public static class DataRowSerializationExtensions
    {
        /// <summary>Each row as column name -> value (DBNull as null).</summary>
        public static IEnumerable<Dictionary<string, object>> PrepareForSerialization(this IEnumerable<DataRow> rows) =>
            rows.Select(row => row.Table.Columns.Cast<DataColumn>().ToDictionary(
                c => c.ColumnName, c => row[c] is DBNull ? null : row[c], StringComparer.OrdinalIgnoreCase)).ToList();
    }
}
