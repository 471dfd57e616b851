// Stand-in for the application platform: Excel workbooks of text cells through XlsxPackage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace talnerex.SPS.Utility.Export
{
    public class ExcelHelper : IExcelHelper
    {
        public MemoryStream GenerateExcel(string[] headers, List<List<string>> rows, int[] selectedWorksheets) =>
            XlsxPackage.Write(new[] { (IList<object>)headers.Cast<object>().ToList() }.Concat(rows.Select(r => (IList<object>)r.Cast<object>().ToList())),
                null, selectedWorksheets == null || selectedWorksheets.Contains(1));

        public Tuple<List<string>, List<List<string>>> ToLists(Stream stream)
        {
            var rows = XlsxPackage.Read(stream);
            if (rows == null || rows.Count == 0) return null;
            var width = rows[0].Count;
            // short rows are padded so every row has a cell per header
            var body = rows.Skip(1).Select(r => r.Concat(Enumerable.Repeat<string>(null, Math.Max(0, width - r.Count))).ToList()).ToList();
            return Tuple.Create(rows[0], body);
        }
    }
}
