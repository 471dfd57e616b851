// Stand-in for the application platform: the legacy licence-management engine's data-layer helpers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace talnerex.LicenseManager.BizLogic.Components
{
    public static class DataLayerHelper
    {
        public static Guid SPSAssetClassLicenseId => SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicense");

        public static Guid SPSAssetTypeLicenseId => SPSDataEngineSchemaReader.TypeGetIDFromName("SPSAssetTypeLicense");

        /// <summary>The value of the expression over the rows of the table (with an optional alias) that meet the condition; null when none.</summary>
        public static object GetValue(string table, string expression, string where)
        {
            object value = SqlDb.Scalar("SELECT " + expression + " FROM " + table + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where), null);
            return value is DBNull ? null : value;
        }

        /// <summary>The classes of the object whose rows were added, changed or removed since it was loaded.</summary>
        public static Common.DataContracts.ObjectChanges DetectSPSObjectChanges(this SPSObject obj)
        {
            var changes = new Common.DataContracts.ObjectChanges
            {
                ObjectID = obj.ObjectID,
                IsObjectNew = obj.IsNew,
                TypeName = obj.TypeName,
                ChangedClasses = obj.ObjectDataSet.Tables.Cast<DataTable>().Where(t => t.GetChanges() != null).Select(t => t.TableName).ToArray(),
            };
            // the changed columns of each added, modified or deleted row (old value null for added rows, new value null for deleted ones);
            // Classes holds the first added or modified row of each class, MultiFragments every changed row
            foreach (DataTable table in obj.ObjectDataSet.Tables)
            {
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Modified || r.RowState == DataRowState.Deleted))
                {
                    var state = row.RowState == DataRowState.Added ? Common.DataContracts.DataState.Added : row.RowState == DataRowState.Deleted ? Common.DataContracts.DataState.Deleted : Common.DataContracts.DataState.Modified;
                    var cls = new Common.DataContracts.ClassChanges { State = state };
                    foreach (DataColumn column in table.Columns)
                    {
                        string oldValue = state == Common.DataContracts.DataState.Added || row[column, DataRowVersion.Original] is DBNull ? null : Convert.ToString(row[column, DataRowVersion.Original], System.Globalization.CultureInfo.InvariantCulture);
                        string newValue = state == Common.DataContracts.DataState.Deleted || row[column] is DBNull ? null : Convert.ToString(row[column], System.Globalization.CultureInfo.InvariantCulture);
                        if (oldValue != newValue || (column.ColumnName == "ID" && state == Common.DataContracts.DataState.Deleted)) cls.Changes[column.ColumnName] = new Common.DataContracts.AttributeChanges(column.ColumnName, oldValue, newValue);
                    }
                    if (table.Columns.Contains("ID")) cls.FragmentID = ValueConvert.To<Guid>(state == Common.DataContracts.DataState.Deleted ? row["ID", DataRowVersion.Original] : row["ID"]);
                    if (!changes.MultiFragments.TryGetValue(table.TableName, out var list)) changes.MultiFragments[table.TableName] = list = new List<Common.DataContracts.ClassChanges>();
                    list.Add(cls);
                    if (state != Common.DataContracts.DataState.Deleted && !changes.Classes.ContainsKey(table.TableName)) changes.Classes[table.TableName] = cls;
                }
            }
            return changes;
        }

        public static Guid SPSApplicationClassBaseId => SPSDataEngineSchemaReader.ClassGetIDFromName("SPSApplicationClassBase");

        /// <summary>The organisational unit that stands for "all tenants".</summary>
        public static Guid GlobalOrgUnitID { get; } = new Guid("00000000-0000-0000-0000-000000000001");

        /// <summary>The rows of raw SQL.</summary>
        public static DataRowCollection GetValuesCollection(string sql) => SqlDb.Query(sql, null).Rows;

        /// <summary>The rows of one column of a class whose rows meet the (ASQL) condition.</summary>
        public static DataRowCollection GetValuesCollection(string className, string column, string where)
            => FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(className), column, where).Rows;

        /// <summary>The objects (IDs) the fragments of a class belong to.</summary>
        public static Guid[] GetObjectIdsForFragmentIds(string className, Guid[] fragmentIds)
            => GetColumn(className, "[Expression-ObjectID]", BuildInCondition("ID", fragmentIds));

        /// <summary>The values of the column of the class rows that belong to the objects.</summary>
        public static Guid[] GetEntityIdsForDemands(string className, string column, Guid[] objectIds)
            => GetColumn(className, column, BuildInCondition("[Expression-ObjectID]", objectIds));

        private static Guid[] GetColumn(string className, string column, string where)
            => GetValuesCollection(className, column + " AS Value", where).Cast<DataRow>().Select(r => (Guid)r["Value"]).ToArray();

        /// <summary>"column IN ('id1', 'id2')", or a condition that holds for no row when there are no IDs.</summary>
        public static string BuildInCondition(string column, IEnumerable<Guid> ids)
        {
            var list = (ids ?? Enumerable.Empty<Guid>()).Select(id => "'" + id + "'").ToList();
            return list.Count == 0 ? "1 = 0" : column + " IN (" + string.Join(", ", list) + ")";
        }

        /// <summary>The text with its quotes doubled, for a SQL string literal.</summary>
        /// <summary>Checks that a licence model's count expression is a formula over the demand columns (throws when it does not parse).</summary>
        public static void CheckCountExpression(string countExpression)
        {
            try
            {
                new System.Data.DataTable().Compute(System.Text.RegularExpressions.Regex.Replace(countExpression, @"\[?[A-Za-z_][A-Za-z0-9_.]*\]?", "1"), null);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Invalid count expression: " + countExpression, ex);
            }
        }

        public static string PrepareString(string value) => (value ?? string.Empty).Replace("'", "''");

        public static int ExecuteCommand(UpdateQueryCommand command) => command.Execute();

        public static int ExecuteCommand(DeleteQueryCommand command) => command.Execute();

        public static Guid ExecuteCommand(InsertQueryCommand command) => command.Execute();

        public static int ExecuteCommand(DirectDbCommand command) => command.Execute();

        /// <summary>Runs the action; a failure is retried up to <paramref name="retries"/> times, <paramref name="delaySeconds"/> apart.</summary>
        public static void ExecuteCommandWithRetry(Action action, int retries, int delaySeconds)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception) when (attempt < retries)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(delaySeconds));
                }
            }
        }

        /// <summary>Runs raw SQL and returns its first result table.</summary>
        public static DataTable ExecuteComand(string sql) => SqlDb.Query(sql, null);
    }
}
