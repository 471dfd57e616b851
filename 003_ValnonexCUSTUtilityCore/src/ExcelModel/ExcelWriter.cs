/*
 * Serializes an ExcelDocument as one XML spreadsheet workbook written to a stream the caller
 * supplies. Export opens a single XmlWriter and writes the root element with its namespace
 * prefixes. It then writes the document properties, fixed workbook settings, the style table and
 * one Worksheet element per worksheet, in that order. WriteStyles emits each style under its name,
 * and WriteWorksheet points back to those names through StyleID attributes. The helpers share
 * nothing but the writer passed in, and they depend on the o, x, ss and html prefixes declared on
 * the root.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Valnonex.CUSTUtility.Core.ExcelModel
{
    public sealed class ExcelWriter
    {
        /// <summary>
        /// Writes the whole workbook in one pass. With the default CloseOutput of false, disposing
        /// the XmlWriter flushes it but leaves targetStream open and positioned after the data, so
        /// the caller still owns and closes it.
        /// </summary>
        public static void Export(ExcelDocument document, Stream targetStream)
        {
            Stream stream = targetStream;

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.OmitXmlDeclaration = false;
            xmlWriterSettings.Indent = false;
            using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
            {
                // The mso-application processing instruction tags the XML as a spreadsheet
                // workbook rather than generic XML.
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", "urn:schemas-microsoft-com:office:spreadsheet");
                // These declarations put the prefixes in scope for the whole document. Later calls
                // pass a prefix with a null namespace and rely on the writer resolving it here,
                // and the raw x: attributes in WriteWorksheet need the x prefix declared.
                writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
                writer.WriteAttributeString("xmlns", "x", null, "urn:schemas-microsoft-com:office:excel");
                writer.WriteAttributeString("xmlns", "ss", null, "urn:schemas-microsoft-com:office:spreadsheet");
                writer.WriteAttributeString("xmlns", "html", null, "http://www.w3.org/TR/REC-html40");

                WriteDocumentProperties(writer);

                writer.WriteStartElement("OfficeDocumentSettings", "urn:schemas-microsoft-com:office:office");
                // A null value makes WriteElementString produce an empty AllowPNG element.
                writer.WriteElementString("AllowPNG", null);
                writer.WriteEndElement();

                writer.WriteStartElement("ExcelWorkbook", "urn:schemas-microsoft-com:office:excel");
                writer.WriteElementString("ProtectStructure", "False");
                writer.WriteElementString("ProtectWindows", "False");
                writer.WriteEndElement();

                // Styles are written before any worksheet, so every StyleID used by columns and
                // cells refers to a Style element that comes earlier in the output.
                WriteStyles(writer, document);

                foreach (ExcelWorksheet worksheet in document.Worksheets)
                {
                    WriteWorksheet(writer, document, worksheet);
                }

                writer.WriteEndElement();

                // Flushes explicitly before disposal so all buffered output reaches the stream
                // inside the using block.
                writer.Flush();
            }
        }

        /// <summary>
        /// Writes one worksheet: a Print_Area name covering the used grid, a Table with columns and
        /// rows, then fixed page options. Cells that carry no content and no style of their own are
        /// left out, and their positions are recovered through ss:Index.
        /// </summary>
        private static void WriteWorksheet(XmlWriter writer, ExcelDocument document, ExcelWorksheet wb)
        {
            //Worksheet
            writer.WriteStartElement("Worksheet");
            // The caption becomes the sheet name and is also quoted into the print-area reference
            // below.
            writer.WriteAttributeString("ss", "Name", null, wb.Caption);

            writer.WriteStartElement("Names");
            writer.WriteStartElement("NamedRange");
            writer.WriteAttributeString("ss", "Name", null, "Print_Area");
            // For a caption Sheet1 with 10 rows and 4 columns this yields ='Sheet1'!R1C1:R10C4, an
            // R1C1-style range from the top-left cell to the last row and column.
            writer.WriteAttributeString("ss", "RefersTo", null, "='" + wb.Caption + "'!R1C1:R" + wb.Rows.Count + "C" + wb.ColumnCount);
            writer.WriteEndElement();
            writer.WriteEndElement();
            //table
            writer.WriteStartElement("Table");
            // The expanded counts come from the model's row list and ColumnCount, not from the
            // number of cells actually written.
            writer.WriteAttributeString("ss", "ExpandedColumnCount", null, wb.ColumnCount.ToString());
            writer.WriteAttributeString("ss", "ExpandedRowCount", null, wb.Rows.Count.ToString());
            writer.WriteAttributeString("x", "FullColumns", null, "1");
            writer.WriteAttributeString("x", "FullRows", null, "1");
            writer.WriteAttributeString("ss", "DefaultColumnWidth", null, "60");
            writer.WriteAttributeString("ss", "DefaultRowHeight", null, "15");

            // Every column gets the Default style and an explicit width, with AutoFitWidth off so
            // the width is kept as given.
            foreach (ExcelColumn column in wb.Columns)
            {
                writer.WriteStartElement("Column");
                writer.WriteAttributeString("ss", "StyleID", null, "Default");
                writer.WriteAttributeString("ss", "AutoFitWidth", null, "0");
                writer.WriteAttributeString("ss", "Width", null, column.Width.ToString());
                writer.WriteEndElement();
            }

            foreach (ExcelRow row in wb.Rows)
            {
                writer.WriteStartElement("Row");
                writer.WriteAttributeString("ss", "AutoFitHeight", null, row.AutoFitHeight ? "1" : "0");
                // Height is written only when it differs from the table's DefaultRowHeight of 15.
                if(row.Height != 15)
                    writer.WriteAttributeString("ss", "Height", null, row.Height.ToString());
                // lastEnd holds the zero-based position of the last cell written in this row;
                // starting at -1 lets a cell at position 0 go out without an Index.
                int lastEnd = -1;
                for(int i1 = 0; i1 < row.Cells.Count; i1++)
                {
                    ExcelCell cell = row.Cells[i1];
                    // A cell is skipped entirely when it has no value, no formula and no style, or
                    // only the default style. The Index logic below then has to cover the gap.
                    if(!string.IsNullOrEmpty(cell.Value) || !string.IsNullOrEmpty(cell.Formula) || (cell.Style != null && cell.Style != document.DefaultStyle))
                    {
                        writer.WriteStartElement("Cell");

                        // ss:Index is one-based and needed only after a gap. If cells 0 and 1 are
                        // written and 2 is skipped, then at cell 3 lastEnd is 1, 3 differs from 2,
                        // and Index="4" is written.
                        if(i1 != lastEnd + 1)
                            writer.WriteAttributeString("ss", "Index", null, (i1 + 1).ToString());
                        lastEnd = i1;

                        // Merge attributes count the extra cells: a ColumnSpan of 3 gives
                        // MergeAcross="2", and a span of 1 writes nothing.
                        if(cell.ColumnSpan > 1)
                            writer.WriteAttributeString("ss", "MergeAcross", null, (cell.ColumnSpan - 1).ToString());

                        if(cell.RowSpan > 1)
                            writer.WriteAttributeString("ss", "MergeDown", null, (cell.RowSpan - 1).ToString());

                        // The Default style is never named on a cell, because the column already
                        // carries it.
                        if(cell.Style != null && cell.Style != document.DefaultStyle)
                            writer.WriteAttributeString("ss", "StyleID", null, cell.Style.Name);
                        if(!string.IsNullOrEmpty(cell.Formula))
                            writer.WriteAttributeString("ss", "Formula", null, cell.Formula);

                        writer.WriteStartElement("Data");
                        // The data type is written as the enum member name of DataType.
                        writer.WriteAttributeString("ss", "Type", null, cell.DataType.ToString());

                        // When fragments exist they replace Value entirely, each becoming an html
                        // Font run with its own color and size.
                        if(cell.Fragments.Count > 0)
                        {
                            foreach(ExcelCellFragment fragment in cell.Fragments)
                            {
                                writer.WriteStartElement("Font", "http://www.w3.org/TR/REC-html40");
                                // Transparent means no color is given. Otherwise the RGB bytes
                                // become two-digit hex, for example R=255, G=128, B=0 gives
                                // #FF8000, and alpha is dropped.
                                if(fragment.Color != System.Drawing.Color.Transparent)
                                    writer.WriteAttributeString("html", "Color", null, string.Format("#{0}{1}{2}", fragment.Color.R.ToString("X2"), fragment.Color.G.ToString("X2"), fragment.Color.B.ToString("X2")));
                                if(fragment.Size > 0)
                                    writer.WriteAttributeString("html", "Size", null, fragment.Size.ToString());
                                writer.WriteString(fragment.Value);
                                writer.WriteEndElement();//Font
                            }
                        }
                        else
                            writer.WriteString(cell.Value);

                        writer.WriteEndElement();//Data

                        //Mark as print area
                        writer.WriteStartElement("NamedCell");
                        writer.WriteAttributeString("ss", "Name", null, "Print_Area");
                        writer.WriteEndElement();

                        writer.WriteEndElement();//cell
                    }
                }

                writer.WriteEndElement();//Row
            }

            writer.WriteEndElement();//Table
            // WriteRaw sends this block to the output unchecked by the writer, so its x:
            // attributes work only because the root declared the x prefix. It sets landscape
            // layout centered on the page with zero margins, fit-to-page printing, and unprotected
            // objects and scenarios.
            writer.WriteRaw(@"<WorksheetOptions xmlns=""urn:schemas-microsoft-com:office:excel"">
   <PageSetup>
    <Layout x:Orientation=""Landscape"" x:CenterHorizontal=""1"" x:CenterVertical=""1""/>
    <Header x:Margin=""0""/>
    <Footer x:Margin=""0""/>
    <PageMargins x:Bottom=""0.0"" x:Left=""0.0""
     x:Right=""0.0"" x:Top=""0.0""/>
   </PageSetup>
   <Unsynced/>
   <FitToPage/>
   <Print>
    <ValidPrinterInfo/>
    <PaperSizeIndex>9</PaperSizeIndex>
    <Scale>81</Scale>
    <HorizontalResolution>600</HorizontalResolution>
    <VerticalResolution>600</VerticalResolution>
   </Print>
   <Selected/>
   <ProtectObjects>False</ProtectObjects>
   <ProtectScenarios>False</ProtectScenarios>
  </WorksheetOptions>");

            writer.WriteEndElement();//Worksheet
        }

        /// <summary>
        /// Emits one Style element per entry in document.Styles, using the style name as ss:ID;
        /// cells and columns refer to that ID.
        /// </summary>
        private static void WriteStyles(XmlWriter writer, ExcelDocument document)
        {
            writer.WriteStartElement("Styles");

            foreach(ExcelStyle style in document.Styles.Values)
            {
                writer.WriteStartElement("Style");
                writer.WriteAttributeString("ss", "ID", null, style.Name);
                // The style named Default is also given the display name Normal.
                if(style.Name == "Default")
                    writer.WriteAttributeString("ss", "Name", null, "Normal");

                if(style.Font != null)
                {
                    writer.WriteStartElement("Font");
                    writer.WriteAttributeString("ss", "FontName", null, style.Font.Name);
                    writer.WriteAttributeString("ss", "Family", null, "Swiss");
                    // Point size is rounded to a whole number by F0, so 11.25 pt is written as 11.
                    writer.WriteAttributeString("ss", "Size", null, style.Font.SizeInPoints.ToString("F0"));
                    // The font color is written as #RRGGBB from the RGB bytes, without alpha, even
                    // when the color is transparent.
                    writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.FontColor.R.ToString("X2"), style.FontColor.G.ToString("X2"), style.FontColor.B.ToString("X2")));
                    if(style.Font.Bold)
                        writer.WriteAttributeString("ss", "Bold", null, "1");
                    if(style.Font.Italic)
                        writer.WriteAttributeString("ss", "Italic", null, "1");
                    if(style.Font.Underline)
                        writer.WriteAttributeString("ss", "Underline", null, "Single");
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("Alignment");
                writer.WriteAttributeString("ss", "Horizontal", null, style.HorizontalAlignment.ToString());
                writer.WriteAttributeString("ss", "Vertical", null, style.VerticalAlignment.ToString());
                if(style.Indent > 0)
                    writer.WriteAttributeString("ss", "Indent", null, style.Indent.ToString());
                if(style.Wrap)
                    writer.WriteAttributeString("ss", "WrapText", null, "1");
                writer.WriteEndElement();

                writer.WriteStartElement("Borders");
                
                // Each side gets a Border only when its weight is positive, and all four sides
                // share one BorderColor, which is left out when it is Transparent. A style with no
                // weights writes an empty Borders element.
                if(style.BorderLeft > 0)
                {
                    writer.WriteStartElement("Border");
                    writer.WriteAttributeString("ss", "Position", null, "Left");
                    writer.WriteAttributeString("ss", "LineStyle", null, "Continuous");
                    writer.WriteAttributeString("ss", "Weight", null, style.BorderLeft.ToString());
                    if(style.BorderColor != System.Drawing.Color.Transparent)
                        writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.BorderColor.R.ToString("X2"), style.BorderColor.G.ToString("X2"), style.BorderColor.B.ToString("X2")));
                    writer.WriteEndElement();
                }

                if(style.BorderTop > 0)
                {
                    writer.WriteStartElement("Border");
                    writer.WriteAttributeString("ss", "Position", null, "Top");
                    writer.WriteAttributeString("ss", "LineStyle", null, "Continuous");
                    writer.WriteAttributeString("ss", "Weight", null, style.BorderTop.ToString());
                    if(style.BorderColor != System.Drawing.Color.Transparent)
                        writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.BorderColor.R.ToString("X2"), style.BorderColor.G.ToString("X2"), style.BorderColor.B.ToString("X2")));
                    writer.WriteEndElement();
                }

                if(style.BorderRight > 0)
                {
                    writer.WriteStartElement("Border");
                    writer.WriteAttributeString("ss", "Position", null, "Right");
                    writer.WriteAttributeString("ss", "LineStyle", null, "Continuous");
                    writer.WriteAttributeString("ss", "Weight", null, style.BorderRight.ToString());
                    if(style.BorderColor != System.Drawing.Color.Transparent)
                        writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.BorderColor.R.ToString("X2"), style.BorderColor.G.ToString("X2"), style.BorderColor.B.ToString("X2")));
                    writer.WriteEndElement();
                }

                if(style.BorderBottom > 0)
                {
                    writer.WriteStartElement("Border");
                    writer.WriteAttributeString("ss", "Position", null, "Bottom");
                    writer.WriteAttributeString("ss", "LineStyle", null, "Continuous");
                    writer.WriteAttributeString("ss", "Weight", null, style.BorderBottom.ToString());
                    if(style.BorderColor != System.Drawing.Color.Transparent)
                        writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.BorderColor.R.ToString("X2"), style.BorderColor.G.ToString("X2"), style.BorderColor.B.ToString("X2")));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();//Borders

                // An Interior with a solid pattern is written only when the fill differs from the
                // ARGB value 0,255,255,255.
                if(style.FillColor != System.Drawing.Color.FromArgb(0, 255, 255, 255))
                {
                    writer.WriteStartElement("Interior");
                    writer.WriteAttributeString("ss", "Color", null, string.Format("#{0}{1}{2}", style.FillColor.R.ToString("X2"), style.FillColor.G.ToString("X2"), style.FillColor.B.ToString("X2")));
                    writer.WriteAttributeString("ss", "Pattern", null, "Solid");
                    writer.WriteEndElement();
                }

                // NumberFormat is always present; the Format attribute appears only when
                // NumberStyle is non-empty.
                writer.WriteStartElement("NumberFormat");
                if(!string.IsNullOrEmpty(style.NumberStyle))
                    writer.WriteAttributeString("ss", "Format", null, style.NumberStyle);
                writer.WriteEndElement();

                writer.WriteEndElement();//Style
            }

            writer.WriteEndElement();//Styles
        }

        /// <summary>
        /// Writes the fixed workbook metadata: author, last author, creation time and version.
        /// </summary>
        private static void WriteDocumentProperties(XmlWriter writer)
        {
            writer.WriteStartElement("DocumentProperties", "urn:schemas-microsoft-com:office:office");
            // The author suffix is chosen by comparing the local clock with a fixed cutoff, so the
            // same code produces different text depending on when it runs.
            writer.WriteElementString("Author", "Valnonex " + (DateTime.Now < new DateTime(2022, 11, 7) ? "AG" : "GmbH"));
            writer.WriteElementString("LastAuthor", "Valnonex " + (DateTime.Now < new DateTime(2022, 11, 7) ? "AG" : "GmbH"));
            // The creation time is DateTime.Now formatted with the universal sortable "u" pattern
            // under invariant culture, so the digits do not depend on the current culture.
            writer.WriteElementString("Created", DateTime.Now.ToString("u", DateTimeFormatInfo.InvariantInfo));
            writer.WriteElementString("Version", "1");
            writer.WriteEndElement();
        }
    }
}
