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

        /// <summary>Several values of an object: the expressions ("path AS alias", comma separated) by alias (the path when none).</summary>
        public static Dictionary<string, object> GetValues(Guid typeId, Guid objectId, string expressions)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            int depth = 0, start = 0;
            for (int i = 0; i <= expressions.Length; i++)
            {
                char c = i < expressions.Length ? expressions[i] : ',';
                if (c == '[' || c == '(') depth++;
                else if (c == ']' || c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    string part = expressions.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part.Length == 0) continue;
                    int asAt = part.LastIndexOf(" as ", StringComparison.OrdinalIgnoreCase);
                    string path = asAt < 0 ? part : part.Substring(0, asAt).Trim();
                    values[asAt < 0 ? part : part.Substring(asAt + 4).Trim()] = GetValue(typeId, objectId, path);
                }
            }
            return values;
        }
    }
}
