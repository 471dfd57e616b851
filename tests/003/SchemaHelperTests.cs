/*
 * Exercises DataLayerUtils and the schema reader against the seeded database: display expressions,
 * type id columns, resolved objects, the schema summary XML, journal entries and the model
 * catalogue. Most calls return a result with Ok, Message and Data, and Message goes to Assert.True
 * so that a failure shows its reason. One test inserts a second product version row and checks
 * that the summary reports that row.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>Display expressions, type columns, resolved objects, schema summary, journal, model catalogue.</summary>
    public class SchemaHelperTests : Part003Fixture
    {
        /// <summary>
        /// These ids match rows in the seed SQL; SettingsTypeId is also what TypeIdColumn must
        /// return as a quoted literal.
        /// </summary>
        private static readonly Guid SettingsTypeId = new Guid("dc19c606-419c-4cc7-8986-fff9b592e3fe");
        private static readonly Guid GlobalTypeId = new Guid("383bfa4a-188d-4f5e-aa71-f01ad7191354");
        private static readonly Guid GlobalObjectId = new Guid("cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1");

        [Fact]
        public void The_display_expression_of_a_class_gives_the_display_values_of_its_fragments()
        {
            // The class's display expression is the single fragment Namespace, so the object's
            // display values hold exactly one entry.
            Assert.Equal("Namespace", DataLayerUtils.GetClassDisplayExpression("MPLProjectSettings"));
            var values = DataLayerUtils.GetDisplayExpressionValues("MPLProjectSettings", new Guid("a3f0c2d1-0003-4000-8000-000000000211"));
            Assert.Equal("CUST.Demo", values.Values.Single());
        }

        [Fact]
        public void TypeIdColumn_of_a_class_used_in_one_type_is_that_type_as_literal_and_an_extension()
        {
            var cls = SPSDataEngineSchemaReader.ObjectClasses["MPLProjectSettingsCustomValue"];
            // The type id comes back wrapped in single quotes, ready to stand as a literal in SQL
            // text.
            Assert.Equal("'" + SettingsTypeId + "'", cls.TypeIdColumn().Data);
            // This class is not tied to one type in that way, so the result reports failure
            // through Ok rather than throwing.
            Assert.False(DataLayerUtils.TypeIdColumn("PLBAProductVersionClassBase").Ok);
        }

        [Fact]
        public void GetResolvedObject_loads_the_object_and_takes_the_yes_no_texts_from_the_pickup()
        {
            // The yes and no texts are read from the pickup in the language passed as the third
            // argument.
            var result = DataLayerUtils.GetResolvedObject(GlobalTypeId, GlobalObjectId, 1033);
            Assert.True(result.Ok, result.Message);
            Assert.Equal(GlobalObjectId, result.Data.Object.ObjectID);
            Assert.Equal("yes", result.Data.BoolDisplays[true]);
        }

        [Fact]
        public void ExportSchemaSummaryXml_writes_the_installed_version_and_the_types()
        {
            var result = DataLayerUtils.ExportSchemaSummaryXml();
            Assert.True(result.Ok, result.Message);
            var root = XDocument.Parse(result.Data).Root;
            // The seed's single installation row supplies ServicePack 2.
            Assert.Equal("2", root.Attribute("ServicePack").Value);
            Assert.Contains(root.Descendants(), e => (string)e.Attribute("Name") == "MPLProjectSettingsType");
        }

        // a database upgraded once has two installation rows: the summary names the one installed last
        [Fact]
        public void ExportSchemaSummaryXml_names_the_version_installed_last()
        {
            // This adds a row with ServicePack 3 and build 4300 next to the seed's row; the
            // assertions expect these values, so the summary must pick this row.
            DataLayerUtils.ExecuteNonQuery("INSERT INTO PLBAProductVersionClassBase (ID, VersionNumber, MajorVersion, ServicePack, Patch, BuildNumber, InstallationDate) VALUES (@id, @v, 12, 3, 1, 4300, @d)",
                new System.Collections.Generic.Dictionary<string, object> { { "@id", Guid.NewGuid() }, { "@v", "12.3.1.4300" }, { "@d", "2026-01-15 09:00:00" } });
            var result = DataLayerUtils.ExportSchemaSummaryXml();
            Assert.True(result.Ok, result.Message);
            var root = XDocument.Parse(result.Data).Root;
            Assert.Equal("3", root.Attribute("ServicePack").Value);
            Assert.Equal("4300", root.Attribute("Build").Value);
        }

        [Fact]
        public void CreateJournalEntry_adds_an_entry_for_the_object()
        {
            Guid id = DataLayerUtils.CreateJournalEntry(SettingsTypeId, new Guid("a3f0c2d1-0003-4000-8000-000000000210"), Guid.NewGuid(), "<p>note</p>", ActivityAction.Comment);
            // The returned id is the new entry's key, and exactly one JournalEntry row must carry
            // it.
            var row = DataLayerUtils.LoadSqlTable("SELECT * FROM JournalEntry WHERE ID = '" + id + "'");
            Assert.Single(row.Data.Rows.Cast<System.Data.DataRow>());
        }

        [Fact]
        public void The_model_catalogue_finds_the_entries_under_the_type_names_of_its_table()
        {
            Assert.Equal("CTMBookingEntryType", DataLayerUtils.Model.BookingEntry.TypeName);
            Assert.Equal("Adjusting Entry", DataLayerUtils.Model.AdjustingEntry.Caption);
            Assert.NotNull(DataLayerUtils.Model.Myform);
            // BookingEntry has a catalogue entry with a type name, yet it is not Available, so
            // Available does not follow from the entry existing.
            Assert.True(DataLayerUtils.Model.MplProjectSettings.Available);
            Assert.False(DataLayerUtils.Model.BookingEntry.Available);
        }
    }
}
