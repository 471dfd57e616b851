/*
 * String helpers for building VB expression text and display names: quote escaping, line-break
 * removal, id-suffix stripping with a _DisplayString suffix, and wrapping in delimiters. Every
 * string-returning helper here returns null for null input instead of throwing.
 */
using System;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class StringExtensions
    {
        public static string EscapeVbQuotes(this string input)
        {
            // VB escapes a double quote inside a string literal by doubling it, so a"b becomes
            // a""b.
            return input?.Replace("\"", "\"\"");
        }

        public static bool IsNullOrEmpty(this string input)
        {
            return String.IsNullOrEmpty(input);
        }

        public static bool IsNotEmpty(this string input)
        {
            return !String.IsNullOrEmpty(input);
        }

        public static string RemoveLineBreaks(this string input)
        {
            // CRLF pairs are removed before lone LF characters; a lone CR is kept.
            return input?.Replace("\r\n", "").Replace("\n", "");
        }

        public static string ToDisplayString(this string input, string excessiveClassNameToStrip = null)
        {
            // For example, "Owner_Id" gives "Owner_DisplayString", and with class name "Person",
            // "Owner_Person_Id" also gives "Owner_DisplayString".
            return input.RemoveIdString(excessiveClassNameToStrip).AddSuffix("_DisplayString");
        }

        private static string AddSuffix(this string input, string suffix)
        {
            // The ordinal check keeps the suffix from being added twice.
            return input != null && !input.EndsWith(suffix, StringComparison.Ordinal) ? input + suffix : input;
        }

        public static string RemoveIdString(this string input, string className)
        {
            var suffix = GetIdSuffix(className);
            // This EndsWith uses the default culture-sensitive comparison, unlike the ordinal
            // check in AddSuffix.
            return input != null && input.EndsWith(suffix) ? input.Substring(0, input.Length - suffix.Length) : input;
        }

        private static string GetIdSuffix(string className)
        {
            // A null or empty class name means the plain "_Id" suffix.
            return className.IsNullOrEmpty() ? "_Id" : $"_{className}_Id";
        }

        public static string Wrap(this string input, string start, string end)
        {
            // Null input stays null; null delimiters concatenate as empty text.
            return input == null ? null : start + input + end;
        }

        public static string Wrap(this string input, string encloser)
        {
            return input.Wrap(encloser, encloser);
        }

        public static string Wrap(this string input, char encloser)
        {
            return input.Wrap(encloser, encloser);
        }

        public static string Wrap(this string input, char start, char end)
        {
            return input == null ? null : $"{start}{input}{end}";
        }

        public static string WrapWithQuotes(this string input)
        {
            return input.Wrap('"');
        }

        public static string WrapWithBraces(this string input)
        {
            return input.Wrap('{', '}');
        }

        public static string WrapWithBrackets(this string input)
        {
            return input.Wrap('(', ')');
        }
    }
}
