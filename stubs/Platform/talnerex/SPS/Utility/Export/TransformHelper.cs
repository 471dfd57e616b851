// Stand-in for the application platform: renders a table as CSV (the generic CSV style sheet), columns in the given order with their titles.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace talnerex.SPS.Utility.Export
{
    public static class TransformHelper
    {
        /// <summary>Each column is read by its Name and Title properties; rows are written as quoted CSV.</summary>
        public static byte[] Transform<TColumn>(DataTable table, IEnumerable<TColumn> columns, IDictionary<string, object> arguments, string styleSheet)
        {
            var nameProperty = typeof(TColumn).GetProperty("Name");
            var titleProperty = typeof(TColumn).GetProperty("Title");
            var cols = (columns ?? Enumerable.Empty<TColumn>())
                .Select(c => (name: nameProperty?.GetValue(c) as string, title: titleProperty?.GetValue(c) as string))
                .Where(c => c.name != null && table.Columns.Contains(c.name)).ToArray();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(";", cols.Select(c => Quote(c.title ?? c.name))));
            foreach (DataRow row in table.Rows)
                csv.AppendLine(string.Join(";", cols.Select(c => Quote(Convert.ToString(row[c.name])))));
            return Encoding.UTF8.GetBytes(csv.ToString());
        }

        private static string Quote(string value) => "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
    }
}
