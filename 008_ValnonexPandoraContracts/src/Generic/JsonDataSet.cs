/*
 * Converts between a DataSet and serialization data in both directions. Writing looks up the
 * schema type for the stored type id and emits an ID. It emits the main table's row only when the
 * type is simple. Every other table goes out as a row array, or as a single row for an optional
 * one-to-one relation with at most one row. Reading turns each entry into something else: ID and
 * IgnoreBehaviours are parsed, InitialData and Context are kept in Context, and any other JSON
 * object or array becomes a table whose column types are inferred across all its rows before it is
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.Contracts.Generic
{
    [Serializable]
    public class JsonDataSet : ISerializable
    {
        private readonly Guid _typeId;
        /// <summary>
        /// Set only by the public constructor; GetObjectData calls it, so serializing needs an
        /// instance built that way.
        /// </summary>
        private readonly ISchemaService _schemaService;
        [JsonIgnore] public DataSet DataSet;
        [JsonIgnore] public Guid Id;
        public bool IgnoreBehaviours;

        /// <summary>
        /// Flattens one JSON object into key/value pairs. Only JValue tokens keep their raw value,
        /// so nested objects and arrays become null. It updates the shared column type map as it
        /// goes.
        /// </summary>
        private KeyValuePair<string, object>[] FromJObject(JObject jObject, ref Dictionary<string, Type> columns)
        {
            var rowDatas = jObject.Cast<KeyValuePair<string, JToken>>()
                .Select(pair => new {pair, jValue = pair.Value as JValue})
                .Select(e => new KeyValuePair<string, object>(e.pair.Key, e.jValue?.Value))
                .ToArray();

            foreach (var rowData in rowDatas)
            {
                // The first value that is not null decides a column's type, except that an integer
                // column widens when a later row holds a fractional number. A column that is null
                // in every row keeps a null type, which is later created as a string column.
                if (!columns.TryGetValue(rowData.Key, out var t) || t == null)
                {
                    columns[rowData.Key] = rowData.Value?.GetType();
                }
                else if (t == typeof(long) && (rowData.Value is double || rowData.Value is decimal))
                {
                    // For rows {a:1} then {a:2.5}, the first sets long and the second replaces it
                    // with double, and a later integer does not narrow it back.
                    columns[rowData.Key] = rowData.Value.GetType();
                }
            }
            return rowDatas;
        }

        private KeyValuePair<string, object>[][] FromObject(object obj, ref Dictionary<string, Type> columns)
        {
            // A ref parameter cannot be used inside a lambda, so it is copied. The dictionary is a
            // reference type, so type updates still reach the caller's map.
            var localColumns = columns;
            switch (obj)
            {
                case JArray jArray:
                    // Array elements that are not objects are dropped, so no row is made for them.
                    return jArray.Select(w => w as JObject).Where(w=>w!=null).Select(s => FromJObject(s, ref localColumns)).ToArray();
                case JObject jObject:
                    return new[] {FromJObject(jObject, ref localColumns)};
            }

            // Any other token yields null, which the caller treats the same as an empty result.
            return null;
        }

        /// <summary>
        /// Collects the InitialData and Context entries of an incoming request instead of turning
        /// them into tables.
        /// </summary>
        [JsonIgnore] public JObject Context = new JObject();

        internal JsonDataSet(SerializationInfo info, StreamingContext context)
        {
            DataSet = new DataSet();

            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var val = enumerator.Current;
                if (val.Name == "ID")
                {
                    // If parsing fails, the out argument leaves Id as Guid.Empty.
                    Guid.TryParse(val.Value?.ToString(), out Id);
                }
                else if (val.Name == "IgnoreBehaviours")
                {
                    bool.TryParse(val.Value?.ToString(), out IgnoreBehaviours);
                }
                // This what we get from an WebApi REQUEST.
                else if (val.Name == "InitialData")
                {
                    Context.Add("InitialData", val.Value as JObject);
                }
                else if (val.Name == "Context")
                {
                    Context.Add("Context", val.Value as JObject);
                }
                else
                {
                    // The table is added before the checks below, so a null, scalar or empty entry
                    // still leaves an empty table with no columns.
                    var table = DataSet.Tables.Add(val.Name);
                    if (val.Value == null || val.Value is JValue)
                    {
                        continue;
                    }

                    var columns = new Dictionary<string, Type>();
                    var final = FromObject(val.Value,ref columns);
                    if (final == null || final.Length == 0)
                    {
                        continue;
                    }

                    foreach (var column in columns)
                    {
                        // A column that was null in every row has no inferred type and is created
                        // as a string column.
                        table.Columns.Add(column.Key, column.Value ?? typeof(string));
                    }

                    foreach (var rowData in final)
                    {
                        var row = table.NewRow();
                        foreach (var pair in rowData)
                        {
                            // Keys absent from this row leave that column at the new row's default
                            // value.
                            row[pair.Key] = pair.Value ?? DBNull.Value;
                        }
                        table.Rows.Add(row);
                    }

                }
            }
        }

        public JsonDataSet(DataSet dataset, Guid typeId, ISchemaService schemaService)
        {
            _typeId = typeId;
            _schemaService = schemaService;
            DataSet = dataset ?? throw new ArgumentNullException(nameof(dataset));
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var schemaObject = _schemaService.GetType(_schemaService.GetTypeNameById(_typeId));
            string baseTableName = schemaObject.MainClass.InternalName;

            var mainDataTable = DataSet.Tables.Contains(baseTableName) ? DataSet.Tables[baseTableName] : null;
            // Without the main table nothing at all is written, not even the ID.
            if (mainDataTable == null) return;

            // The ID comes from the explicit Id first, then from the ID of the main table's only
            // row. Otherwise it is Guid.Empty; a main table with two rows, for example, gives
            // Guid.Empty.
            info.AddValue("ID",
                Id != Guid.Empty
                    ? Id
                    : mainDataTable.Columns.Contains("ID") && mainDataTable.Rows.Count == 1
                        ? mainDataTable.Rows[0]["ID"]
                        : Guid.Empty);
            if (schemaObject.IsSimpleType)
            {
                // Assumes the main table has at least one row; only its first row is written, and
                // for types that are not simple the main table is not written at all.
                info.AddValue(baseTableName, GetJsonDataRows(mainDataTable)[0]);
            }

            // Tables whose names end in "-CI" are never written.
            foreach (DataTable dataTable in DataSet.Tables.Cast<DataTable>().Where(t =>
                                             t.TableName != baseTableName && !t.TableName.EndsWith("-CI")))
            {
                var rows = GetJsonDataRows(dataTable);
                // More than one row is always written as an array, whatever the relation's
                // cardinality.
                if (rows.Length > 1)
                {
                    info.AddValue(dataTable.TableName, rows, typeof(JsonDataRow[]));
                    continue;
                }

                var optionalSingle = schemaObject.RelatedClasses.Any(w =>
                    w.InternalName == dataTable.TableName && (w.Cardinality == Cardinality.ZeroToOne ||
                                                              w.Cardinality == Cardinality.OneToZero));
                if (optionalSingle)
                {
                    info.AddValue(dataTable.TableName, rows.Length == 0 ? null : rows[0], typeof(JsonDataRow));
                    continue;
                }

                // Zero or one row of a table that is not an optional single relation still goes
                // out as an array, possibly empty.
                info.AddValue(dataTable.TableName, rows, typeof(JsonDataRow[]));
            }
        }


        public static JsonDataRow[] GetJsonDataRows(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => new JsonDataRow(row)).ToArray();
        }
    }
}
