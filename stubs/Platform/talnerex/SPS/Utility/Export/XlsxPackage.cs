// Stand-in for the application platform: the smallest SpreadsheetML package (one sheet, inline strings and numbers) and its reader.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace talnerex.SPS.Utility.Export
{
    public static class XlsxPackage
    {
        private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>Writes the rows (cells: string, number or null) to one sheet; hidden columns are marked hidden.</summary>
        public static MemoryStream Write(IEnumerable<IList<object>> rows, ISet<int> hiddenColumns = null, bool tabSelected = true)
        {
            var sheetRows = rows.Select((cells, r) => new XElement(Main + "row", new XAttribute("r", r + 1),
                cells.Select((value, c) => Cell(ColumnName(c) + (r + 1), value)).Where(e => e != null)));
            var cols = hiddenColumns == null || hiddenColumns.Count == 0 ? null
                : new XElement(Main + "cols", hiddenColumns.OrderBy(i => i).Select(i => new XElement(Main + "col",
                    new XAttribute("min", i + 1), new XAttribute("max", i + 1), new XAttribute("hidden", 1))));
            var sheet = new XDocument(new XElement(Main + "worksheet",
                new XElement(Main + "sheetViews", new XElement(Main + "sheetView", new XAttribute("tabSelected", tabSelected ? 1 : 0), new XAttribute("workbookViewId", 0))),
                cols, new XElement(Main + "sheetData", sheetRows)));
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                Add(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Add(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add(zip, "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"" + Main + "\" xmlns:r=\"" + Rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add(zip, "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Add(zip, "xl/worksheets/sheet1.xml", sheet.Declaration + sheet.ToString(SaveOptions.DisableFormatting));
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>The first sheet's rows as text (shared and inline strings and values); null when the stream is no workbook.</summary>
        public static List<List<string>> Read(Stream stream)
        {
            try
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    var shared = zip.GetEntry("xl/sharedStrings.xml") is ZipArchiveEntry s
                        ? Load(s).Root.Elements(Main + "si").Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value))).ToList()
                        : new List<string>();
                    var sheetEntry = zip.GetEntry("xl/worksheets/sheet1.xml") ?? zip.Entries.FirstOrDefault(e => e.FullName.StartsWith("xl/worksheets/sheet"));
                    if (sheetEntry == null) return null;
                    var result = new List<List<string>>();
                    foreach (var row in Load(sheetEntry).Descendants(Main + "row"))
                    {
                        var cells = new List<string>();
                        foreach (var c in row.Elements(Main + "c"))
                        {
                            var reference = (string)c.Attribute("r");
                            var index = reference == null ? cells.Count : ColumnIndex(reference);
                            while (cells.Count < index) cells.Add(null);
                            var type = (string)c.Attribute("t");
                            var value = type == "inlineStr" ? string.Concat(c.Descendants(Main + "t").Select(t => t.Value)) : (string)c.Element(Main + "v");
                            cells.Add(type == "s" && value != null ? shared[int.Parse(value)] : value);
                        }
                        result.Add(cells);
                    }
                    return result;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        private static XElement Cell(string reference, object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return null;
                case DateTime d:
                    return new XElement(Main + "c", new XAttribute("r", reference), new XElement(Main + "v", d.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture)));
                case bool b:
                    return new XElement(Main + "c", new XAttribute("r", reference), new XAttribute("t", "b"), new XElement(Main + "v", b ? 1 : 0));
                case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                    return new XElement(Main + "c", new XAttribute("r", reference), new XElement(Main + "v", Convert.ToString(n, System.Globalization.CultureInfo.InvariantCulture)));
                default:
                    return new XElement(Main + "c", new XAttribute("r", reference), new XAttribute("t", "inlineStr"),
                        new XElement(Main + "is", new XElement(Main + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), value.ToString())));
            }
        }

        private static string ColumnName(int index)
        {
            var name = "";
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }

        private static int ColumnIndex(string reference)
        {
            var index = 0;
            foreach (var ch in reference.TakeWhile(char.IsLetter)) index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return index - 1;
        }

        private static void Add(ZipArchive zip, string name, string content)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write(content);
        }

        private static XDocument Load(ZipArchiveEntry entry)
        {
            using (var s = entry.Open()) return XDocument.Load(s);
        }
    }
}
