// Stand-in for the application platform: IDbProvider over the in-process SQLite database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Persistence.Contracts;

namespace Stubs.Data
{
    /// <summary>The platform's data access: ASQL requests translated by <see cref="Asql"/> and run by <see cref="SqlDb"/>.</summary>
    public class SqliteDbProvider : IDbProvider
    {
        private static IEnumerable<KeyValuePair<string, object>> Params((string Name, object Value)[] parameters)
            => parameters?.Select(p => new KeyValuePair<string, object>(p.Name, p.Value));

        private static IEnumerable<KeyValuePair<string, object>> Params(QueryOptions options)
            => options?.Parameters?.Select(p => new KeyValuePair<string, object>(p.Name, p.Value));

        private static string OrderOf(QueryOptions options)
            => options?.OrderBy == null ? null : string.Join(", ", options.OrderBy.Select(o => o.Column + (o.Type == OrderType.Descending ? " DESC" : " ASC")));

        public DataTable GetData(string tableName, string columnList, string whereExpression, params (string Name, object Value)[] parameters)
            => Named(SqlDb.Query(Asql.Select(tableName, columnList, whereExpression), Params(parameters)), tableName);

        public DataTable GetData(string tableName, string columnList, QueryOptions options)
        {
            options = options ?? new QueryOptions();
            string sql = Asql.Select(tableName, columnList, options.WhereExpression, OrderOf(options), options.Top, options.Distinct, options.Skip);
            return Named(SqlDb.Query(sql, Params(options)), tableName);
        }

        public T[] GetData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory)
            => GetData(tableName, columnList, whereExpression).Rows.Cast<DataRow>().Select(factory).ToArray();

        public T[] GetData<T>(string tableName, string columnList, QueryOptions options, Func<DataRow, T> factory)
            => GetData(tableName, columnList, options).Rows.Cast<DataRow>().Select(factory).ToArray();

        public DataTable GetUnsecureData(string tableName, string columnList, string whereExpression, params (string Name, object Value)[] parameters)
            => GetData(tableName, columnList, whereExpression, parameters);

        public DataTable GetUnsecureData(string tableName, string columnList, QueryOptions options) => GetData(tableName, columnList, options);

        public T[] GetUnsecureData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory)
            => GetData(tableName, columnList, whereExpression, factory);

        public T[] GetUnsecureData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory, params (string Name, object Value)[] parameters)
            => GetData(tableName, columnList, whereExpression, parameters).Rows.Cast<DataRow>().Select(factory).ToArray();

        public T[] GetUnsecureData<T>(string tableName, string columnList, QueryOptions options, Func<DataRow, T> factory)
            => GetData(tableName, columnList, options, factory);

        public DataTable GetDataColumnExclude(string tableName, IEnumerable<string> excludedColumns, QueryOptions options)
        {
            var excluded = new HashSet<string>(excludedColumns ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            string columns = string.Join(", ", SqlDb.Columns(Asql.Unbracket(tableName)).Where(c => !excluded.Contains(c)).Select(Asql.Quote));
            return GetData(tableName, columns, options);
        }

        public DataSet GetDataAndLocalization(string tableName, string columnList, string whereExpression)
        {
            DataTable main = GetData(tableName, columnList, whereExpression);
            var set = main.DataSet;
            string ci = Asql.Unbracket(tableName) + "-CI";
            if (SqlDb.TableExists(ci))
            {
                string idColumn = main.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName.Equals("ID", StringComparison.OrdinalIgnoreCase))?.ColumnName;
                var ids = idColumn == null ? new List<object>() : main.Rows.Cast<DataRow>().Select(r => r[idColumn]).Where(v => !(v is DBNull)).ToList();
                DataTable loc = GetData(ci, null, Valnonex.Common.AsqlHelper.BuildInCondition("Owner", ids));
                loc.TableName = ci;
                loc.DataSet.Tables.Remove(loc);
                set.Tables.Add(loc);
            }
            return set;
        }

        public int Update(string tableName, string attributes, string values, string whereExpression)
            => SqlDb.Execute(Asql.Update(tableName, attributes, values, whereExpression), null);

        public int Update(Guid classId, string attributes, string values, string whereExpression)
            => Update(ClassName(classId), attributes, values, whereExpression);

        public int Delete(string tableName, string whereExpression) => SqlDb.Execute(Asql.Delete(tableName, whereExpression), null);

        public void Delete(Guid typeId, Guid objectId)
        {
            ObjectType type = SPSDataEngineSchemaReader.ObjectTypes[typeId];
            var p = new Dictionary<string, object> { { "@id", objectId } };
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                foreach (ObjectClass c in type.RelatedClasses)
                    if (SqlDb.Columns(c.Name).Contains("Expression-ObjectID"))
                        SqlDb.Execute("DELETE FROM " + Asql.Quote(c.Name) + " WHERE [Expression-ObjectID] = @id", p);
                SqlDb.Execute("DELETE FROM " + Asql.Quote(type.Name) + " WHERE ID = @id", p);
                ok = true;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }

        public object GetValue(Guid typeId, Guid objectId, string expression, string whereExpression = null)
            => GetValue(SPSDataEngineSchemaReader.TypeGetNameFromID(typeId) ?? throw new ArgumentException("Unknown type ID " + typeId, nameof(typeId)), objectId, expression, whereExpression);

        public object GetValue(string typeName, Guid objectId, string expression, string whereExpression = null)
        {
            DataTable table = SqlDb.Query(Asql.SelectObject(typeName, expression + " AS [Value]", whereExpression), new Dictionary<string, object> { { "@__objectId", objectId } });
            if (table.Rows.Count == 0 || table.Rows[0][0] is DBNull) return null;
            return table.Rows[0][0];
        }

        public IList<object> GetValues(Guid typeId, Guid objectId, ColumnInfo column, string whereExpression = null)
        {
            string typeName = SPSDataEngineSchemaReader.TypeGetNameFromID(typeId) ?? throw new ArgumentException("Unknown type ID " + typeId, nameof(typeId));
            DataTable table = SqlDb.Query(Asql.SelectObject(typeName, column.Name + " AS [Value]", whereExpression), new Dictionary<string, object> { { "@__objectId", objectId } });
            return table.Rows.Cast<DataRow>().Select(r => r[0]).Where(v => !(v is DBNull)).ToList();
        }

        public object GetClassValue(Guid classId, Guid fragmentId, string column)
        {
            DataTable table = SqlDb.Query(Asql.Select(ClassName(classId), column + " AS [Value]", "base.[ID] = @__id"), new Dictionary<string, object> { { "@__id", fragmentId } });
            return table.Rows.Count == 0 || table.Rows[0][0] is DBNull ? null : table.Rows[0][0];
        }

        public int GetRecordCount(string tableName, string whereExpression, (string Name, object Value)[] parameters = null, bool unsecure = false)
            => Convert.ToInt32(SqlDb.Scalar(Asql.Count(tableName, whereExpression), Params(parameters)));

        public DataTable ExecuteQuery(string sql, params (string Name, object Value)[] parameters) => SqlDb.Query(sql, Params(parameters));

        public T[] ExecuteStoredProcedure<T>(string procedureName, Func<IDataRecord, T> read, Action<System.Data.Common.DbCommand> parameters)
            => SqlDb.Run(c => { c.CommandText = procedureName; c.CommandType = CommandType.StoredProcedure; parameters?.Invoke(c); }, c =>
            {
                var list = new List<T>();
                using (var reader = c.ExecuteReader())
                    while (reader.Read()) list.Add(read(reader));
                return list.ToArray();
            });

        public void RunInUiTransaction(Action action) => RunInUiTransaction<object>(() => { action(); return null; });

        public T RunInUiTransaction<T>(Func<T> func)
        {
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                T result = func();
                ok = true;
                return result;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }

        public Guid TypeGetIdFromName(string typeName) => SPSDataEngineSchemaReader.TypeGetIDFromName(typeName);

        public Guid ClassGetIdFromName(string className) => SPSDataEngineSchemaReader.ClassGetIDFromName(className);

        public string GetMetaInfo(string className, string key) => SPSDataEngineSchemaReader.ClassGetMetaInfo(className, key);

        private static string ClassName(Guid classId) => SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class ID " + classId, nameof(classId));

        private static DataTable Named(DataTable table, string tableName)
        {
            table.TableName = Asql.Unbracket(tableName);
            if (table.DataSet == null) new DataSet().Tables.Add(table); // as the engine's, the table comes in a data set
            return table;
        }
    }
}
