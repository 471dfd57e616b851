// Stand-in for the application platform: helpers that build ASQL conditions and literals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Valnonex.Common
{
    public static class AsqlHelper
    {
        /// <summary>"column IN ('a', 'b')" (numbers unquoted); "1 = 0" for no values.</summary>
        public static string BuildInCondition(this string column, IEnumerable values)
        {
            var items = new List<string>();
            if (values != null)
                foreach (object v in values)
                {
                    if (v == null) continue;
                    items.Add(v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float || v is Enum
                        ? Convert.ToString(v is Enum ? Convert.ToInt64(v) : v, CultureInfo.InvariantCulture)
                        : "'" + PrepareString(Convert.ToString(v, CultureInfo.InvariantCulture)) + "'");
                }
            return items.Count == 0 ? "1 = 0" : column + " IN (" + string.Join(", ", items.Distinct()) + ")";
        }

        public static string BuildInCondition<T>(string column, IEnumerable<T> values) => BuildInCondition(column, (IEnumerable)values);

        /// <summary>Doubles single quotes.</summary>
        public static string PrepareString(string value) => value?.Replace("'", "''");

        public static string Escape(string value) => PrepareString(value);

        /// <summary>Escapes quotes (SQLite's LIKE has no bracket escapes, so wildcards stay).</summary>
        public static string PrepareLikeStatementValue(string value) => PrepareString(value);

        /// <summary>The date as ASQL text (yyyy-MM-dd HH:mm:ss.fff), quoted when asked.</summary>
        public static string PrepareDateTime(DateTime value, bool quoted = false)
        {
            string text = value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return quoted ? "'" + text + "'" : text;
        }
    }
}
