// Stand-in for the application platform: the JSON transfer form of a MinimalEntity.
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// Writes an entity as {"ID", "Sys-Entity", "Sys-IsNew", "Class": {row} or [rows], ...}: a JSON source as it is,
    /// else its Data tables (or, when it has none, its record's). AllowedData limits the members; SuppressIdColumn drops "ID".
    /// </summary>
    public class MinimalEntityJsonConverter : JsonConverter
    {
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType) => typeof(MinimalEntity).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var entity = (MinimalEntity)value;
            JObject result = entity.Source is JObject source ? (JObject)source.DeepClone() : FromTables(entity);
            if (entity.SuppressIdColumn) result.Remove("ID");
            if (entity.AllowedData != null)
                foreach (var member in result.Properties().Where(p => !entity.AllowedData.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList())
                    member.Remove();
            result.WriteTo(writer);
        }

        private static JObject FromTables(MinimalEntity entity)
        {
            var result = new JObject();
            if (entity.Entity != null)
            {
                result["ID"] = entity.Entity.Id;
                result["Sys-Entity"] = entity.Entity.EntityName;
                result["Sys-IsNew"] = entity.Entity.IsTransient();
            }
            DataSet data = entity.Data != null && entity.Data.Tables.Count > 0 ? entity.Data : entity.Entity?.Adapter?.ToDataSet();
            foreach (DataTable table in data?.Tables.Cast<DataTable>() ?? Enumerable.Empty<DataTable>())
            {
                var rows = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted)
                    .Select(r => new JObject(table.Columns.Cast<DataColumn>().Select(c => new JProperty(c.ColumnName, r.IsNull(c) ? null : JToken.FromObject(r[c]))))).ToArray();
                result[table.TableName] = rows.Length == 1 ? (JToken)rows[0] : new JArray(rows);
            }
            return result;
        }
    }
}
