/*
 * Reads and writes custom settings through MplCustomData, reads the global configuration, and
 * rewrites a server config file from the stored settings. The constructor resets MplCustomData so
 * values held by another test are not reused, and tests call Reset again after SetValue so the
 * assertions see what a fresh load returns. Passwords go into the table encrypted with a masked
 * display value and come back decrypted through GetPassword.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>Custom settings of a namespace, the global configuration and the server's config file.</summary>
    public class SettingsTests : Part003Fixture
    {
        public SettingsTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test.
            MplCustomData.Reset();
        }

        [Fact]
        public void Custom_values_are_read_in_their_data_type()
        {
            Assert.Equal("hello", MplCustomData.GetString("CUST.Demo", "Greeting"));
            Assert.Equal(3, MplCustomData.GetInteger("CUST.Demo", "Retries"));
            // The same key answers both reads: as one integer it gives 3, as a list 3 and 5.
            Assert.Equal(new[] { 3, 5 }, MplCustomData.GetIntegers("CUST.Demo", "Retries"));
            Assert.True(MplCustomData.GetBoolean("CUST.Demo", "Enabled"));
        }

        [Fact]
        public void ToEcmaValue_writes_a_date_as_milliseconds_when_asked_and_as_text_otherwise()
        {
            var date = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            // With true the value is the milliseconds since the Unix epoch as plain digits;
            // without it the date is a quoted GMT string.
            Assert.Equal("1704164645000", date.ToEcmaValue(true));
            Assert.Equal("\"Tue, 02 Jan 2024 03:04:05 GMT\"", date.ToEcmaValue());
        }

        [Fact]
        public void A_missing_key_or_namespace_gives_the_default()
        {
            Assert.Equal(7, MplCustomData.GetInteger("CUST.Demo", "NoSuchKey", 7));
            Assert.Equal("x", MplCustomData.GetString("CUST.NoSuchNamespace", "Greeting", "x"));
        }

        [Fact]
        public void SetValue_changes_a_value_and_a_new_key_is_created_when_asked()
        {
            Assert.True(MplCustomData.SetValue("CUST.Demo", "Greeting", "hi").Ok);
            // A key that does not exist is not created unless the fourth argument is true.
            Assert.False(MplCustomData.SetValue("CUST.Demo", "Farewell", "bye").Ok);
            Assert.True(MplCustomData.SetValue("CUST.Demo", "Farewell", "bye", true).Ok);

            MplCustomData.Reset();
            Assert.Equal("hi", MplCustomData.GetString("CUST.Demo", "Greeting"));
            Assert.Equal("bye", MplCustomData.GetString("CUST.Demo", "Farewell"));
        }

        [Fact]
        public void A_password_is_stored_encrypted_and_read_decrypted()
        {
            Assert.True(MplCustomData.SetValue("CUST.Demo", "Secret", "s3cret", false, MplCustomData.ValueDataType.Password).Ok);

            var stored = DataLayerUtils.LoadSqlTable("SELECT [Value], [DisplayValue] FROM MPLProjectSettingsCustomValue WHERE [Key] = 'Secret'").Data.Rows[0];
            Assert.NotEqual("s3cret", stored["Value"]);
            // DisplayValue holds a mask of dashes instead of the secret.
            Assert.Equal("--------", stored["DisplayValue"]);
            MplCustomData.Reset();
            Assert.Equal("s3cret", MplCustomData.GetPassword("CUST.Demo", "Secret"));
        }

        [Fact]
        public void A_password_key_created_by_SetValue_keeps_its_data_type()
        {
            // Creating a new key with the Password type keeps that type, so after Reset
            // GetPassword still decrypts it.
            Assert.True(MplCustomData.SetValue("CUST.Demo", "Pin", "1234", true, MplCustomData.ValueDataType.Password).Ok);

            MplCustomData.Reset();
            Assert.Equal("1234", MplCustomData.GetPassword("CUST.Demo", "Pin"));
        }

        [Fact]
        public void LoadGlobalConfig_gives_the_single_class_attributes_and_the_key_value_rows()
        {
            var config = DataLayerUtils.LoadGlobalConfig();
            // Keys join the class name with the attribute for the single global row, and the class
            // name with the Key column for key-value rows.
            Assert.Equal("Example Ltd", config["SPSGlobalConfigurationClassBase.CompanyName"]);
            Assert.Equal("hello", config["PDRDwpConfigurationClass.CUST.Host-Text"]);
        }

        [Fact]
        public void FixSpsConfig_writes_the_global_settings_into_the_file_and_can_switch_the_history_database_off()
        {
            string file = Path.Combine(BasePath, "SPS.config");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><!-- SPS 11.0 CONFIGURATION --><configuration><talnerex.SPS.History databaseConnectString=\"Data Source=old\" /></configuration>");

            // The key CUST.Host-Text becomes element CUST.Host with attribute Text; with true the
            // history connection string is rebuilt on the production data source without the
            // History catalog, the header comment is rewritten for version 12.2, and the new
            // string is saved back to the table.
            var result = DataLayerUtils.FixSpsConfig(file, new Version(12, 2), true, "fixed by test");
            Assert.True(result.Ok, result.Message);

            var xml = XDocument.Load(file);
            Assert.Equal("hello", xml.Root.Element("CUST.Host").Attribute("Text").Value);
            string history = xml.Root.Element("talnerex.SPS.History").Attribute("databaseConnectString").Value;
            Assert.Contains("Data Source=127.0.0.1", history);
            Assert.DoesNotContain("Initial Catalog=History", history);
            Assert.Contains("Workplace Management 12.2 CONFIGURATION", xml.Nodes().OfType<XComment>().First().Value);
            Assert.Equal(history, DataLayerUtils.LoadSqlTable("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = 'talnerex.SPS.History-databaseConnectString'").Data.Rows[0][0]);
        }

        [Fact]
        public void ValnonexConnections_hold_the_production_connection_when_its_sql_server_cannot_be_read()
        {
            var connections = ValnonexConnections.Get(Connection, true);
            // With no readable SQL Server, the list holds only the production connection string.
            Assert.Equal(Connection, Assert.Single(connections).Value);
        }
    }
}
