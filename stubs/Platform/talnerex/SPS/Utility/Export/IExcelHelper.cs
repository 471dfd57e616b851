// Stand-in for the application platform: writes and reads plain Excel workbooks (xlsx) of text cells.
using System;
using System.Collections.Generic;
using System.IO;

namespace talnerex.SPS.Utility.Export
{
    public interface IExcelHelper
    {
        /// <summary>A workbook whose first sheet holds the header row and the rows (the listed sheets are selected).</summary>
        MemoryStream GenerateExcel(string[] headers, List<List<string>> rows, int[] selectedWorksheets);

        /// <summary>The first sheet's header row and the rows below it (null when the stream is no workbook).</summary>
        Tuple<List<string>, List<List<string>>> ToLists(Stream stream);
    }
}
