// Stand-in for the application platform: the object-to-type lookup of the data engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Stubs.Data
{
    /// <summary>
    /// The type of an object: the type table (named after the type, see SqlDb) that holds its ID. The map is
    /// read again when the database changes or an object is not in it.
    /// </summary>
    public static class ObjectTypes
    {
        private static Dictionary<Guid, Guid> _types = new Dictionary<Guid, Guid>();
        private static int _version = -1;

        /// <summary>Replaces each object ID in the column with its type ID (DBNull when the object has no type).</summary>
        public static void Fill(DataTable table, string column)
        {
            var ids = table.Rows.Cast<DataRow>().Select(r => r[column]).OfType<Guid>().ToList();
            if (_version != SqlDb.Version || ids.Any(id => !_types.ContainsKey(id))) Read();
            int index = table.Columns[column].Ordinal;
            bool readOnly = table.Columns[column].ReadOnly;
            table.Columns[column].ReadOnly = false;
            foreach (DataRow row in table.Rows)
                row[index] = row[index] is Guid id && _types.TryGetValue(id, out Guid type) ? (object)type : DBNull.Value;
            table.Columns[column].ReadOnly = readOnly;
            table.AcceptChanges();
        }

        private static void Read()
        {
            var types = new Dictionary<Guid, Guid>();
            if (SqlDb.Columns("SchemaObjectType").Count > 0)
            foreach (DataRow type in SqlDb.Query("SELECT ID, Name FROM SchemaObjectType", null).Rows)
            {
                string name = type["Name"] as string;
                if (string.IsNullOrEmpty(name) || !SqlDb.Columns(name).Contains("ID")) continue;
                foreach (DataRow row in SqlDb.Query("SELECT ID FROM [" + name.Replace("]", "]]") + "]", null).Rows)
                    if (row[0] is Guid id) types[id] = (Guid)type["ID"];
            }
            _types = types;
            _version = SqlDb.Version;
        }
    }
}
