using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Valnonex.CUSTUtility.Core
{
    // Extension methods the toolkit's files call that no file of it defined.
    public static partial class Extensions
    {
        /// <summary>Null for a null or white-space value, else the value.</summary>
        public static string ToNullIfWhitespace(this string value) => string.IsNullOrWhiteSpace(value) ? null : value;

        /// <summary>True when the value equals one of the given values.</summary>
        public static bool In<T>(this T value, params T[] possibleValues) => possibleValues != null && possibleValues.Contains(value);

        public static bool In<T>(this T value, IEnumerable<T> possibleValues) => possibleValues != null && possibleValues.Contains(value);

        public static bool IsNullOrEmpty<T>(this ICollection<T> items) => items == null || items.Count == 0;

        /// <summary>Trims every value; with removeEmpty, empty results are left out.</summary>
        public static List<string> TrimAll(this IEnumerable<string> values, bool removeEmpty) =>
            values.Select(a => a?.Trim()).Where(a => !removeEmpty || !string.IsNullOrEmpty(a)).ToList();

        public static string[] Split(this string value, StringSplitOptions options, params char[] separators) => value.Split(separators, options);

        public static Guid ToGuid(this string value) => Guid.TryParse(value, out var id) ? id : Guid.Empty;

        /// <summary>A sorted copy of the items (stable).</summary>
        public static List<T> Sorted<T>(this IEnumerable<T> items, Comparison<T> comparison)
        {
            var list = items.ToList();
            return list.Select((a, i) => (a, i)).OrderBy(a => a, Comparer<(T a, int i)>.Create((x, y) => { int c = comparison(x.a, y.a); return c != 0 ? c : x.i.CompareTo(y.i); })).Select(a => a.a).ToList();
        }

        public static List<T> Sorted<T>(this IEnumerable<T> items, IComparer<T> comparer) => items.OrderBy(a => a, comparer).ToList();

        public static List<T> Sorted<T>(this IEnumerable<T> items) => items.OrderBy(a => a).ToList();

        /// <summary>The first value that is neither null nor white space, else null.</summary>
        public static string CoalesceW(this IEnumerable<string> values) => Strings.CoalesceW(values);

        /// <summary>A new list holding just the item.</summary>
        public static List<T> ToNewList<T>(this T item) => new List<T> { item };

        public static SortedList<TKey, TValue> ToSortedList<T, TKey, TValue>(this IEnumerable<T> items, Func<T, TKey> key, Func<T, TValue> value, IComparer<TKey> comparer = null)
        {
            var result = new SortedList<TKey, TValue>(comparer ?? Comparer<TKey>.Default);
            foreach (var item in items) result[key(item)] = value(item);
            return result;
        }

        /// <summary>The text clipped to maxLength with "..." at the end when it is longer.</summary>
        public static string EllipseString(this string value, int maxLength) => value.Clip(maxLength, StringClip.Ellipse);

        /// <summary>The parts joined, or "" when one of them is empty.</summary>
        public static string EmptyJoin(this IEnumerable<string> parts)
        {
            var list = parts.ToList();
            return list.Any(string.IsNullOrEmpty) ? "" : string.Concat(list);
        }

        /// <summary>The values each in quotes (a quote inside doubled), joined.</summary>
        public static string JoinQuoted<T>(this IEnumerable<T> values, string separator, string quote = "'") => Strings.JoinQuoted(separator, quote, values);

        /// <summary>The column's value as T, when the column exists and holds one.</summary>
        public static bool TryGetValue<T>(this DataRow row, string columnName, out T value)
        {
            value = default;
            if (row?.Table == null || !row.Table.Columns.Contains(columnName) || !(row[columnName] is T typed)) return false;
            value = typed;
            return true;
        }

        /// <summary>Adds a parameter with the value (null as DBNull).</summary>
        public static DbParameter AddParameter(this DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        #region XmlWriter
        /// <summary>Writes an element with the given attributes (name, value pairs) and text (null: none).</summary>
        public static void WriteElement(this XmlWriter writer, string name, string text, params string[] attributes)
        {
            writer.WriteStartElementWithAttributes(name, attributes);
            if (text != null) writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>Starts an element and writes the attributes (name, value pairs).</summary>
        public static void WriteStartElementWithAttributes(this XmlWriter writer, string name, params string[] attributes)
        {
            writer.WriteStartElement(name);
            for (int i = 0; i + 1 < attributes.Length; i += 2)
                if (attributes[i + 1] != null) writer.WriteAttributeString(attributes[i], attributes[i + 1]);
        }

        /// <summary>Writes the value as invariant text.</summary>
        public static void WriteAttributeString(this XmlWriter writer, string name, object value) =>
            writer.WriteAttributeString(name, value is DateTime date ? date.ToString("O", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
        #endregion

        #region SQL literals
        public static string ToSqlOrNull(this string value, bool unicode = false) =>
            value == null ? "NULL" : (unicode ? "N'" : "'") + value.Replace("'", "''") + "'";

        public static string ToSqlOrNull(this Guid value) => "'" + value.ToString("D") + "'";

        public static string ToSqlOrNull(this Guid? value) => value.HasValue ? value.Value.ToSqlOrNull() : "NULL";

        public static string ToSqlOrNull(this DateTime value) => "'" + value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";

        public static string ToSqlOrNull(this DateTime? value) => value.HasValue ? value.Value.ToSqlOrNull() : "NULL";

        public static string ToSqlOrNull(this bool value) => value ? "1" : "0";

        public static string ToSqlOrNull(this bool? value) => value.HasValue ? value.Value.ToSqlOrNull() : "NULL";

        public static string ToSqlOrNull(this int value) => value.ToString(CultureInfo.InvariantCulture);

        public static string ToSqlOrNull(this int? value) => value.HasValue ? value.Value.ToSqlOrNull() : "NULL";
        #endregion

        #region Colors
        /// <summary>Hex form AARRGGBB, or RRGGBB without alpha.</summary>
        public static string ToX(this Color color, bool withAlpha = true) =>
            (withAlpha ? color.A.ToString("X2") : "") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");

        /// <summary>Reads RRGGBB or AARRGGBB (an optional leading #); null when the text is no such value.</summary>
        public static Color? ColorFromX(this string value)
        {
            value = value?.Trim().TrimStart('#');
            if (string.IsNullOrEmpty(value) || (value.Length != 6 && value.Length != 8) ||
                !uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb)) return null;
            if (value.Length == 6) argb |= 0xFF000000;
            return Color.FromArgb(unchecked((int)argb));
        }

        /// <summary>#RRGGBB, or rgba(r,g,b,a) for a color that is not opaque.</summary>
        public static string ToCss(this Color color) => color.A == 255
            ? "#" + color.ToX(false)
            : "rgba(" + color.R + "," + color.G + "," + color.B + "," + (color.A / 255.0).ToString("0.###", CultureInfo.InvariantCulture) + ")";

        /// <summary>RRGGBB, with a leading # when asked.</summary>
        public static string ToNum(this Color color, bool hash = false) => (hash ? "#" : "") + color.ToX(false);
        #endregion
    }
}
