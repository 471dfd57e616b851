/*
 * Exercises the data layer against the seeded tables: reading the installed product version,
 * running formatted and parameterised SQL, and reporting failures as results rather than
 * exceptions. Calls that must reach the SQL Server of the production connection string fail,
 * because the fixture runs no server at that address, and the tests check how each failure
 * surfaces. Two tests swap the shared DataLayerUtils.Configuration connection and set it back to
 * null in a finally block, so later tests read the default again.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>The data layer connection and ad-hoc SQL on the seeded tables.</summary>
    public class DataLayerTests : Part003Fixture
    {
        [Fact]
        public void The_product_version_is_the_one_installed_last()
        {
            // Adds an older version row installed before the seeded one; the assertions still
            // expect the seeded version, so the choice follows the installation date, not the
            // insertion order.
            DataLayerUtils.ExecuteNonQuery("INSERT INTO PLBAProductVersionClassBase (ID, VersionNumber, InstallationDate) VALUES (@id, '12.1.0.4100', '2024-03-01 10:00:00')",
                new System.Collections.Generic.Dictionary<string, object> { { "@id", Guid.NewGuid() } });
            var connection = new DataLayerConnection(Connection, "SQLServer", false);
            Assert.Equal(new Version(12, 2, 0, 4200), connection.GetProductVersion());
            // InstallationDate is read after GetProductVersion and must belong to the same chosen
            // row.
            Assert.Equal(new DateTime(2025, 2, 1, 10, 0, 0), connection.InstallationDate);
        }

        [Fact]
        public void The_actual_version_needs_the_sql_server_and_reports_its_error()
        {
            // No SQL Server listens at the production address, so the failure comes back in the
            // result with its exception instead of being thrown.
            var result = new DataLayerConnection(Connection, "SQLServer", false).GetActualVersion();
            Assert.False(result.Ok);
            Assert.NotNull(result.Exception);
        }

        [Fact]
        public void SetConnection_makes_the_configuration_read_the_given_connection()
        {
            DataLayerUtils.Configuration.SetConnection(new DataLayerConnection("Data Source=127.0.0.1;Initial Catalog=Other", "SQLServer", false));
            try
            {
                Assert.Contains("Initial Catalog=Other", DataLayerUtils.Configuration.DatabaseConnectionString);
            }
            finally
            {
                // Configuration is shared state; without this reset, other tests would keep
                // reading the Other catalog.
                DataLayerUtils.Configuration.SetConnection(null);
            }
        }

        [Fact]
        public void LoadSqlTable_returns_the_rows_and_formats_its_arguments()
        {
            var result = DataLayerUtils.LoadSqlTable("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = '{0}'", "CUST.Host-Text");
            Assert.True(result.Ok);
            // Sql keeps the statement after string formatting, with the argument placed inside the
            // quotes the template supplies.
            Assert.Equal("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = 'CUST.Host-Text'", result.Sql);
            Assert.Equal("hello", result.Data.Rows.Cast<DataRow>().Single()["Value"]);
        }

        [Fact]
        public void LoadTable_reads_a_table_with_a_condition()
        {
            // Single() below holds only because exactly one seeded row matches both conditions.
            var result = DataLayerUtils.LoadTable("PLBAProductVersionClassBase", "MajorVersion = 12 AND ServicePack = 2");
            Assert.True(result.Ok);
            Assert.Equal("12.2.0.4200", result.Data.Rows.Cast<DataRow>().Single()["VersionNumber"]);
        }

        [Fact]
        public void ExecuteNonQuery_with_parameters_changes_what_FillDataSet_reads()
        {
            // The dictionary keys carry their @ prefix to match the parameter names in the
            // statement.
            DataLayerUtils.ExecuteNonQuery("UPDATE PDRDwpConfigurationClass SET [Value] = @v WHERE [Key] = @k",
                new System.Collections.Generic.Dictionary<string, object> { { "@v", "changed" }, { "@k", "CUST.Host-Text" } });
            DataSet set = DataLayerUtils.FillDataSet("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = 'CUST.Host-Text'");
            Assert.Equal("changed", set.Tables[0].Rows[0]["Value"]);
        }

        [Fact]
        public void Failing_sql_gives_a_failed_result_that_keeps_the_statement()
        {
            // The error is not thrown: the result carries a fixed message and the statement that
            // failed.
            var result = DataLayerUtils.LoadSqlTable("SELECT * FROM NoSuchTable");
            Assert.False(result.Ok);
            Assert.Equal("SQL Query failed.", result.Message);
            Assert.Equal("SELECT * FROM NoSuchTable", result.Sql);
        }

        [Fact]
        public void SetValue_turns_the_minimum_date_of_a_loaded_row_into_null()
        {
            var row = DataLayerUtils.LoadSqlTable("SELECT InstallationDate FROM PLBAProductVersionClassBase").Data.Rows[0];
            // Writing DateTime.MinValue through SetValue stores DBNull, so an unset date reaches
            // the row as empty.
            row.SetValue("InstallationDate", DateTime.MinValue);
            Assert.Equal(DBNull.Value, row["InstallationDate"]);
        }

        [Fact]
        public void UpdateRemoteSqlTable_goes_to_the_sql_server_of_the_connection_and_reports_its_error()
        {
            var result = DataLayerUtils.UpdateRemoteSqlTable(Connection, 5, "UPDATE PDRDwpConfigurationClass SET [Value] = 'x'");
            Assert.False(result.Ok);
            // The local seeded value is still hello, showing the update went only to the
            // unreachable server.
            Assert.Equal("hello", DataLayerUtils.LoadSqlTable("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = 'CUST.Host-Text'").Data.Rows[0][0]);
        }

        [Fact]
        public void Widget_relations_are_read_over_the_production_connection()
        {
            DataLayerUtils.Configuration.SetConnection(new DataLayerConnection(Connection, "SQLServer", false));
            try
            {
                var error = Record.Exception(() => new WidgetRelationsExtractor().LoadStringToWidgetRelations());
                // The stack trace names SqlConnection.Open, so the extractor opens a real SQL
                // connection with the configured string instead of reading the seeded tables.
                Assert.Contains("SqlConnection.Open", error.StackTrace);
            }
            finally
            {
                DataLayerUtils.Configuration.SetConnection(null);
            }
        }
    }
}
