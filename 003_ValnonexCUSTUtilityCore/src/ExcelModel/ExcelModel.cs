/*
 * Holds a workbook in memory as plain objects. The document owns a table of styles keyed by name
 * and an ordered list of worksheets. Each worksheet owns its columns and rows, and each row owns
 * its cells. Cells point at shared style objects and may carry rich-text fragments. The
 * constructor puts the default style into the table first, so every document starts with one
 * entry. Sizes, spans and names are not checked beyond what the collections themselves reject.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Valnonex.CUSTUtility.Core.ExcelModel
{
    /// <summary>A workbook: named styles and worksheets, written by ExcelWriter.</summary>
    public class ExcelDocument
    {
        public ExcelDocument()
        {
            // The style is registered under its own name, so a later AddStyle("Default") throws,
            // because SortedList.Add rejects a duplicate key.
            DefaultStyle = new ExcelStyle("Default");
            Styles.Add(DefaultStyle.Name, DefaultStyle);
        }

        public ExcelStyle DefaultStyle { get; }
        /// <summary>
        /// The default string comparer keeps the styles sorted by name, so their order follows
        /// their names, not the order they were added.
        /// </summary>
        public SortedList<string, ExcelStyle> Styles { get; } = new SortedList<string, ExcelStyle>();
        public List<ExcelWorksheet> Worksheets { get; } = new List<ExcelWorksheet>();

        /// <summary>
        /// A duplicate or null name throws from Styles.Add, and no style is returned.
        /// </summary>
        public ExcelStyle AddStyle(string name)
        {
            var style = new ExcelStyle(name);
            Styles.Add(name, style);
            return style;
        }

        public ExcelWorksheet AddWorksheet(string caption)
        {
            var sheet = new ExcelWorksheet { Caption = caption };
            Worksheets.Add(sheet);
            return sheet;
        }
    }

    public class ExcelWorksheet
    {
        public string Caption { get; set; }
        public List<ExcelColumn> Columns { get; } = new List<ExcelColumn>();
        public List<ExcelRow> Rows { get; } = new List<ExcelRow>();

        /// <summary>The declared columns, or the widest row when that is wider.</summary>
        public int ColumnCount => Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max() is int cells && cells > Columns.Count ? cells : Columns.Count;

        /// <summary>
        /// Each value becomes one String cell with no style, in the given order. For example,
        /// AddRow("a", "b") on a sheet with one column gives a row of two cells, and ColumnCount
        /// then reports 2.
        /// </summary>
        public ExcelRow AddRow(params string[] values)
        {
            var row = new ExcelRow();
            foreach (var value in values) row.Cells.Add(new ExcelCell { Value = value });
            Rows.Add(row);
            return row;
        }
    }

    public class ExcelColumn
    {
        public double Width { get; set; } = 60;
    }

    public class ExcelRow
    {
        public bool AutoFitHeight { get; set; } = true;
        public double Height { get; set; } = 15;
        public List<ExcelCell> Cells { get; } = new List<ExcelCell>();
    }

    /// <summary>SpreadsheetML cell data types; the names are written as ss:Type.</summary>
    public enum ExcelDataType { String, Number, DateTime, Boolean }

    public class ExcelCell
    {
        public string Value { get; set; }
        public string Formula { get; set; }
        public ExcelStyle Style { get; set; }
        /// <summary>
        /// Both spans start at 1, so by default the cell covers only its own position.
        /// </summary>
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public ExcelDataType DataType { get; set; } = ExcelDataType.String;
        public List<ExcelCellFragment> Fragments { get; } = new List<ExcelCellFragment>();
    }

    /// <summary>A rich-text run inside a cell.</summary>
    public class ExcelCellFragment
    {
        public string Value { get; set; }
        public Color Color { get; set; } = Color.Transparent;
        public float Size { get; set; }
    }

    /// <summary>SpreadsheetML alignment keywords.</summary>
    public enum ExcelHorizontalAlignment { Automatic, Left, Center, Right }

    public enum ExcelVerticalAlignment { Automatic, Top, Center, Bottom }

    public class ExcelStyle
    {
        public ExcelStyle(string name) { Name = name; }

        public string Name { get; }
        public Font Font { get; set; }
        public Color FontColor { get; set; } = Color.Black;
        public ExcelHorizontalAlignment HorizontalAlignment { get; set; } = ExcelHorizontalAlignment.Automatic;
        public ExcelVerticalAlignment VerticalAlignment { get; set; } = ExcelVerticalAlignment.Bottom;
        public int Indent { get; set; }
        public bool Wrap { get; set; }
        public int BorderLeft { get; set; }
        public int BorderTop { get; set; }
        public int BorderRight { get; set; }
        public int BorderBottom { get; set; }
        public Color BorderColor { get; set; } = Color.Transparent;
        /// <summary>
        /// Alpha 0 makes this default fill fully transparent even though its color channels are
        /// white.
        /// </summary>
        public Color FillColor { get; set; } = Color.FromArgb(0, 255, 255, 255);
        public string NumberStyle { get; set; }
    }
}
