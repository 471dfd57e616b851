/*
 * Tests the utility output helpers. ExcelWriter's SpreadsheetML output is checked for rows,
 * skipped cells, spans and styles. The tests also cover the history SQL builder, the JSON manifest
 * of a known config package, and DbSqlTable's load of the seeded table schema.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Valnonex.CUSTUtility.Core;
using Valnonex.CUSTUtility.Core.ExcelModel;
using Xunit;

namespace Valnonex.Tests.Part003
{
    public class OutputTests : Part003Fixture
    {
        /// <summary>
        /// Elements and attributes in the SpreadsheetML output are qualified with this namespace,
        /// so every lookup adds it.
        /// </summary>
        private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>
        /// Writes the workbook to memory, rewinds the stream, and parses it as XML.
        /// </summary>
        private static XDocument Export(ExcelDocument document)
        {
            using (var stream = new MemoryStream())
            {
                ExcelWriter.Export(document, stream);
                stream.Position = 0;
                return XDocument.Load(stream);
            }
        }

        [Fact]
        public void Export_writes_a_SpreadsheetML_workbook_with_the_rows()
        {
            var document = new ExcelDocument();
            var sheet = document.AddWorksheet("Data");
            sheet.AddRow("Name", "Count");
            sheet.AddRow("a", "1");

            var xml = Export(document);
            var rows = xml.Descendants(Ss + "Row").ToList();
            Assert.Equal(2, rows.Count);
            // rows[1] is the second row added, so it holds "a" and "1".
            Assert.Equal(new[] { "a", "1" }, rows[1].Descendants(Ss + "Data").Select(d => d.Value));
            Assert.Equal("Data", xml.Descendants(Ss + "Worksheet").Single().Attribute(Ss + "Name").Value);
        }

        [Fact]
        public void A_skipped_empty_cell_gives_the_next_cell_its_index()
        {
            var document = new ExcelDocument();
            var sheet = document.AddWorksheet("S");
            sheet.AddRow("x", "", "", "y");

            var cells = Export(document).Descendants(Ss + "Cell").ToList();
            // Empty cells are not written. "x" needs no Index, but "y" has to state Index 4
            // (1-based) because columns 2 and 3 are skipped.
            Assert.Equal(2, cells.Count);
            Assert.Null(cells[0].Attribute(Ss + "Index"));
            Assert.Equal("4", cells[1].Attribute(Ss + "Index").Value);
        }

        [Fact]
        public void A_span_becomes_merge_across_one_less_and_the_style_is_referenced()
        {
            var document = new ExcelDocument();
            var bold = document.AddStyle("Bold");
            var row = document.AddWorksheet("S").AddRow("wide");
            row.Cells[0].ColumnSpan = 3;
            row.Cells[0].Style = bold;

            var xml = Export(document);
            var cell = xml.Descendants(Ss + "Cell").Single();
            // MergeAcross counts the extra columns, so a span of 3 gives 2.
            Assert.Equal("2", cell.Attribute(Ss + "MergeAcross").Value);
            // StyleID is the name given to AddStyle.
            Assert.Equal("Bold", cell.Attribute(Ss + "StyleID").Value);
            // A Default style named Normal is written even though the test never adds one.
            Assert.Contains(xml.Descendants(Ss + "Style"), s => s.Attribute(Ss + "ID").Value == "Default" && s.Attribute(Ss + "Name").Value == "Normal");
        }

        [Fact]
        public void MakeByUser_builds_the_history_query_for_domain_and_account()
        {
            string sql = HistoryQuery.MakeByUser("Archive", "Prod", "jdoe", "CORP", 3, 50);
            // TOP uses the last argument, 50.
            Assert.Contains("TOP 50", sql);
            Assert.Contains("FROM [Archive].dbo.[Transaction]", sql);
            // Domain and account are joined with one backslash (written "\\" in C#). With an empty
            // domain, as in the next line, only the account is matched.
            Assert.Contains("t.[UserName] = 'CORP\\jdoe'", sql);
            Assert.Contains("t.[UserName] = 'jdoe'", HistoryQuery.MakeByUser("Archive", "Prod", "jdoe", "", 3, 50));
        }

        [Fact]
        public void A_known_config_package_writes_its_manifest_with_its_dependencies()
        {
            var cascDel = KnownConfigPackage.Defaults.Single(p => p.Key == "MPL_Utility_CascDel");
            // The manifest's Version is the second version argument, 12.2.1, not the first.
            var json = Newtonsoft.Json.Linq.JObject.Parse(cascDel.ToJson(new System.Version(12, 0, 0), new System.Version(12, 2, 1), new System.DateTime(2025, 1, 1)));
            Assert.Equal("12.2.1", (string)json["Version"]);
            Assert.Equal("MPL_Utility_CascDel", (string)json["TechnicalName"]);
            // The first dependent package is the utility core package, and its vendor is filled
            // in.
            Assert.Equal("MPL Utility Core", (string)json["Prerequisites"]["DependentPackages"][0]["PackageName"]);
            Assert.Equal("Valnonex GmbH", (string)json["Prerequisites"]["DependentPackages"][0]["Vendor"]);
            // The package has no setup scripts, so the Scripts key is absent or null.
            Assert.Null(json["SetupDirectives"]["Scripts"]);
        }

        [Fact]
        public void LoadAllTables_lists_the_seeded_tables_with_their_columns_and_models()
        {
            // The loaded tables are keyed by table name, and the load reports success through Ok.
            var result = DbSqlTable.LoadAllTables();
            Assert.True(result.Ok, result.Message);
            var table = result.Data["MPLProjectSettingsCustomValue"];
            Assert.Equal("Custom Value", table.ModelDisplayName);
            // FullType joins the column type and its length, for example NVARCHAR(200).
            Assert.Equal("NVARCHAR(200)", table.FindColumn("Key").FullType);
            Assert.True(result.Data["SchemaObjectAttribute"].FindColumn("ValueType").IsComputed);
            Assert.False(result.Data["SchemaObjectAttribute"].FindColumn("Name").AllowsNull);
        }
    }
}
