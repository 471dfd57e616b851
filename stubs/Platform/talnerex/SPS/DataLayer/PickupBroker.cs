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

        /// <summary>Writes the added, changed and deleted rows of the data set's tables.</summary>
        public void UpdatePickupDataSet(DataSet pickupData)
        {
            foreach (DataTable table in pickupData.Tables)
                SPSObject.SaveRows(table);
            pickupData.AcceptChanges();
        }
    }
}
