// Stand-in for the application platform: access to the pickup (enumeration) tables, read from the database on each call.
using System;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.DataLayer
{
    /// <summary>Pickup tables are the tables whose name contains "Pickup" (with their "-CI" localizations).</summary>
    public class PickupBroker
    {
        public static PickupBroker Instance { get; } = new PickupBroker();

        /// <summary>All rows of a pickup table; throws when there is no such table.</summary>
        public DataTable GetPickupAllDataTable(string pickupName)
        {
            if (!SqlDb.TableExists(pickupName)) throw new ArgumentException("Unknown pickup table " + pickupName, nameof(pickupName));
            DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(pickupName), null);
            table.TableName = pickupName;
            return table;
        }

        /// <summary>The rows of a pickup table that meet the condition (SQL over the table's columns).</summary>
        public DataTable GetPickupAllDataTable(string pickupName, string where)
        {
            if (!SqlDb.TableExists(pickupName)) throw new ArgumentException("Unknown pickup table " + pickupName, nameof(pickupName));
            DataTable table = SqlDb.Query("SELECT * FROM " + Asql.Quote(pickupName) + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where), null);
            table.TableName = pickupName;
            return table;
        }

        /// <summary>All rows of a pickup table (as <see cref="GetPickupAllDataTable"/>).</summary>
        public DataTable GetPickupDataTable(string pickupName) => GetPickupAllDataTable(pickupName);

        /// <summary>Nothing is cached here, so a reload only checks that the table exists.</summary>
        public void ReloadPickupTable(string pickupName)
        {
            if (!SqlDb.TableExists(pickupName)) throw new ArgumentException("Unknown pickup table " + pickupName, nameof(pickupName));
        }

        /// <summary>Every pickup table, keyed by ID, in one data set.</summary>
        public DataSet GetPickupDataSet()
        {
            var set = new DataSet();
            var names = SqlDb.Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE '%Pickup%'", null).Rows.Cast<DataRow>().Select(r => (string)r["name"]);
            foreach (string name in names)
            {
                DataTable table = GetPickupAllDataTable(name);
                if (table.Columns.Contains("ID")) table.PrimaryKey = new[] { table.Columns["ID"] };
                set.Tables.Add(table);
            }
            return set;
        }

        /// <summary>The value of a column of the pickup row whose key column has the given value (null when none).</summary>
        public object GetPickupValue(string pickupName, string column, string keyColumn, object key)
        {
            if (!SqlDb.TableExists(pickupName)) return null;
            object value = SqlDb.Scalar("SELECT " + Asql.Quote(column) + " FROM " + Asql.Quote(pickupName) + " WHERE " + Asql.Quote(keyColumn) + " = @key", new System.Collections.Generic.Dictionary<string, object> { { "@key", key } });
            return value is DBNull ? null : value;
        }

        public bool PickupExists(string pickupName) => SqlDb.TableExists(pickupName);

        /// <summary>The pickup table (keyed by ID) in a data set of its own, to change and pass to <see cref="UpdatePickupDataForTable"/>.</summary>
        public DataSet GetPickupDataForUpdate(string pickupName)
        {
            DataTable table = GetPickupAllDataTable(pickupName);
            if (table.Columns.Contains("ID")) table.PrimaryKey = new[] { table.Columns["ID"] };
            var set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        /// <summary>Writes the changed rows of one pickup table of the data set.</summary>
        public void UpdatePickupDataForTable(string pickupName, DataSet pickupData)
        {
            SPSObject.SaveRows(pickupData.Tables[pickupName]);
            pickupData.Tables[pickupName].AcceptChanges();
        }

        /// <summary>Writes the added, changed and deleted rows of the data set's tables.</summary>
        public void UpdatePickupDataSet(DataSet pickupData)
        {
            foreach (DataTable table in pickupData.Tables)
                SPSObject.SaveRows(table);
            pickupData.AcceptChanges();
        }
    }
}
