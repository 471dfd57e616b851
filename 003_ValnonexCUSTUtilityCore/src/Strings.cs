using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Null-safe string helpers used throughout the toolkit.
    /// </summary>
    public static class Strings
    {
        /// <summary>The first value that is neither null nor empty, else null.</summary>
        public static string Coalesce(params string[] values) => values?.FirstOrDefault(a => !string.IsNullOrEmpty(a));

        /// <summary>The first value that is neither null nor white space, else null.</summary>
        public static string CoalesceW(params string[] values) => values?.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));

        public static string Coalesce(IEnumerable<string> values) => values?.FirstOrDefault(a => !string.IsNullOrEmpty(a));

        public static string CoalesceW(IEnumerable<string> values) => values?.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a));

        /// <summary>Joins the values; with skipEmpty, null or white-space values are left out.</summary>
        public static string Join(string separator, bool skipEmpty, params string[] values) => Join(separator, skipEmpty, (IEnumerable<string>)values);

        public static string Join(string separator, bool skipEmpty, IEnumerable<string> values) =>
            string.Join(separator, (values ?? Enumerable.Empty<string>()).Where(a => !skipEmpty || !string.IsNullOrWhiteSpace(a)));

        public static string Join(string separator, StringSplitOptions options, params string[] values) =>
            Join(separator, options == StringSplitOptions.RemoveEmptyEntries, values);

        /// <summary>Each value in quotes (a quote inside doubled), joined: ('a','b').</summary>
        public static string JoinQuoted<T>(string separator, string quote, IEnumerable<T> values) =>
            string.Join(separator, (values ?? Enumerable.Empty<T>()).Select(a => quote + Convert.ToString(a)?.Replace(quote, quote + quote) + quote));

        public static string Trim(string value) => value?.Trim();

        /// <summary>Substring that clips start and length to the value; null stays null.</summary>
        public static string Substring(string value, int start, int length)
        {
            if (value == null) return null;
            start = Math.Max(0, Math.Min(start, value.Length));
            return value.Substring(start, Math.Max(0, Math.Min(length, value.Length - start)));
        }

        /// <summary>The rest of the value from start on (clipped to the value).</summary>
        public static string Substring(string value, int start) => value == null ? null : Substring(value, start, value.Length);

        public static string[] Split(string value, StringSplitOptions options, params char[] separators) =>
            (value ?? "").Split(separators, options);

        public static string[] Split(string value, StringSplitOptions options, params string[] separators) =>
            (value ?? "").Split(separators, options);

        /// <summary>The value followed by the suffix, or "" for an empty value.</summary>
        public static string EmptyJoin(string value, string suffix) => string.IsNullOrEmpty(value) ? "" : value + suffix;

        /// <summary>Joins URL parts with exactly one slash between them.</summary>
        public static string CombineUrl(params string[] parts) =>
            string.Join("/", parts.Where(a => !string.IsNullOrEmpty(a)).Select((a, i) => i == 0 ? a.TrimEnd('/') : a.Trim('/')));
    }
}
