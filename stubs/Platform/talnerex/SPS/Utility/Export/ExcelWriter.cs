// Stand-in for the application platform: writes a table to an xlsx sheet, columns by position with their titles.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace talnerex.SPS.Utility.Export
{
    public static class ExcelWriter
    {
        /// <summary>One sheet: a title row, then the table's rows; listed columns missing from the table are left out.</summary>
        public static MemoryStream Transform(DataTable table, ColumnExport[] columns)
        {
            var used = columns.Where(c => table.Columns.Contains(c.Name)).OrderBy(c => c.Position).ToList();
            var rows = new List<IList<object>> { used.Select(c => (object)(c.Title ?? c.Name)).ToList() };
            rows.AddRange(table.Rows.Cast<DataRow>().Select(r => (IList<object>)used.Select(c => r[c.Name]).ToList()));
            var hidden = new HashSet<int>(used.Select((c, i) => c.Hidden ? i : -1).Where(i => i >= 0));
            return XlsxPackage.Write(rows, hidden);
        }
    }
}
