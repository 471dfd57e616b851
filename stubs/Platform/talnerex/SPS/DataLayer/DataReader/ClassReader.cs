// Stand-in for the application platform: reads one value of a class fragment, by an ASQL path rooted at the fragment.
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;

namespace talnerex.SPS.DataLayer.DataReader
{
    public static class ClassReader
    {
        /// <summary>The value of <paramref name="expression"/> for the fragment (ID) of the class, or null when there is none.</summary>
        public static object GetValue(Guid classId, Guid fragmentId, string expression)
            => GetValue(SPSDataEngineSchemaReader.ClassGetNameFromID(classId), fragmentId, expression);

        /// <summary>The values of the comma-separated expressions for the fragment (ID) of the class, or null when there is none.</summary>
        public static DataRow GetValues(Guid classId, Guid fragmentId, string expressions)
        {
            DataTable table = SqlDb.Query(Asql.Select(SPSDataEngineSchemaReader.ClassGetNameFromID(classId), expressions, "base.[ID] = @__fragmentId", null, 1), new Dictionary<string, object> { { "@__fragmentId", fragmentId } });
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        public static object GetValue(string className, Guid fragmentId, string expression)
        {
            DataTable table = SqlDb.Query(Asql.Select(className, expression, "base.[ID] = @__fragmentId", null, 1), new Dictionary<string, object> { { "@__fragmentId", fragmentId } });
            return table.Rows.Count == 0 || table.Rows[0][0] is DBNull ? null : table.Rows[0][0];
        }
    }
}
