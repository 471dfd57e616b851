// Stand-in for the application platform: the merge of object data versions over their JSON form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Valnonex.Persistence.Contracts
{
    public class MergeService : IMergeService
    {
        public IEnumerable<MergeEntity> GetChanges(string typeName, string oldData, string newData, bool full)
        {
            var oldTables = Tables(oldData);
            var newTables = Tables(newData);
            foreach (var table in newTables.Keys.Union(oldTables.Keys, StringComparer.OrdinalIgnoreCase))
            {
                var oldRows = oldTables.TryGetValue(table, out var o) ? o : new Dictionary<Guid, JObject>();
                var newRows = newTables.TryGetValue(table, out var n) ? n : new Dictionary<Guid, JObject>();
                foreach (var id in oldRows.Keys.Where(id => !newRows.ContainsKey(id)))
                    yield return new MergeEntity { Operation = MergeOperation.Remove, Table = table, RowId = id };
                foreach (var pair in newRows)
                {
                    var isNew = !oldRows.TryGetValue(pair.Key, out var oldRow);
                    if (isNew) yield return new MergeEntity { Operation = MergeOperation.Add, Table = table, RowId = pair.Key };
                    foreach (var value in pair.Value.Properties().Where(p => !p.Name.Equals("ID", StringComparison.OrdinalIgnoreCase)))
                    {
                        var before = oldRow?[value.Name];
                        if (full || isNew || !JToken.DeepEquals(before, value.Value))
                            yield return new MergeEntity { Operation = MergeOperation.Update, Table = table, RowId = pair.Key, Column = value.Name, OldValue = Plain(before), NewValue = Plain(value.Value) };
                    }
                }
            }
        }

        public void ApplyChanges(MinimalEntity data, IEnumerable<MergeEntity> changes)
        {
            foreach (var change in changes ?? Enumerable.Empty<MergeEntity>())
            {
                var table = data.Data.Tables[change.Table] ?? data.Data.Tables.Add(change.Table);
                var row = FindRow(table, change.RowId);
                switch (change.Operation)
                {
                    case MergeOperation.Remove:
                        row?.Delete();
                        break;
                    case MergeOperation.Add when row == null:
                        if (!table.Columns.Contains("ID")) table.Columns.Add("ID", typeof(Guid));
                        row = table.NewRow();
                        row["ID"] = change.RowId;
                        table.Rows.Add(row);
                        break;
                    case MergeOperation.Update:
                        row = row ?? (table.Rows.Count == 1 && change.RowId == Guid.Empty ? table.Rows[0] : null);
                        if (row == null) throw new InvalidOperationException("Row " + change.RowId + " of " + change.Table + " not found.");
                        if (!table.Columns.Contains(change.Column)) table.Columns.Add(change.Column, change.NewValue?.GetType() ?? typeof(string));
                        row[change.Column] = change.NewValue ?? DBNull.Value;
                        break;
                }
            }
        }

        private static DataRow FindRow(DataTable table, Guid id) =>
            !table.Columns.Contains("ID") ? null
                : table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && r["ID"] != DBNull.Value && Guid.TryParse(r["ID"].ToString(), out var g) && g == id);

        private static Dictionary<string, Dictionary<Guid, JObject>> Tables(string json)
        {
            var result = new Dictionary<string, Dictionary<Guid, JObject>>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(json)) return result;
            foreach (var property in JObject.Parse(json).Properties())
            {
                var rows = property.Value is JArray array ? array.OfType<JObject>() : property.Value is JObject one ? new[] { one } : null;
                if (rows == null) continue;
                result[property.Name] = rows.GroupBy(r => Guid.TryParse((string)(r["ID"] ?? r["Id"]), out var id) ? id : Guid.Empty).ToDictionary(g => g.Key, g => g.First());
            }
            return result;
        }

        private static object Plain(JToken token) => token == null || token.Type == JTokenType.Null ? null : token is JValue v ? v.Value : (object)token.ToString();
    }
}
