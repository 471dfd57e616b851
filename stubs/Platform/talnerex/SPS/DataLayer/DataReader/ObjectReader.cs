// Stand-in for the application platform: reads one value of an object, by an ASQL path rooted at its type.
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.DataReader
{
    public static class ObjectReader
    {
        /// <summary>The value of <paramref name="expression"/> for the object of the type, or null when there is none.</summary>
        public static object GetValue(Guid typeId, Guid objectId, string expression)
        {
            string typeName = SPSDataEngineSchemaReader.TypeGetNameFromID(typeId) ?? throw new ArgumentException("Unknown type ID " + typeId, nameof(typeId));
            DataTable table = SqlDb.Query(Asql.SelectObject(typeName, expression), new Dictionary<string, object> { { "@__objectId", objectId } });
            return table.Rows.Count == 0 || table.Rows[0][0] is DBNull ? null : table.Rows[0][0];
        }

        public static object GetValue(string typeName, Guid objectId, string expression)
            => GetValue(SPSDataEngineSchemaReader.TypeGetIDFromName(typeName), objectId, expression);
    }
}
