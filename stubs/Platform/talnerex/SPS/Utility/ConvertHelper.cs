// Stand-in for the application platform: value conversions of the legacy SDK.
using System;
using System.Globalization;

namespace talnerex.SPS.Utility
{
    /// <summary>Converts data-layer values (DBNull, text, boxed values) with a fallback for missing or unparsable ones.</summary>
    public static class ConvertHelper
    {
        public static Guid ParseGuid(object value, Guid defaultValue)
        {
            if (value is Guid guid) return guid;
            return IsMissing(value) || !Guid.TryParse(value.ToString().Trim(), out Guid parsed) ? defaultValue : parsed;
        }

        public static int ParseInt(object value, int defaultValue)
        {
            if (IsMissing(value)) return defaultValue;
            if (value is bool b) return b ? 1 : 0;
            if (value is IConvertible && !(value is string))
            {
                try { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { return defaultValue; }
            }
            return int.TryParse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed) ? parsed : defaultValue;
        }

        public static string ParseString(object value, string defaultValue) => IsMissing(value) ? defaultValue : value.ToString();

        private static bool IsMissing(object value) => value == null || value is DBNull;
    }
}
