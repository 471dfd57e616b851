// Stand-in for the application platform: value conversions.
using System;
using System.Globalization;

namespace Valnonex.Common
{
    public static class ConvertHelper
    {
        /// <summary>The value as a Guid (a Guid or its text), else <paramref name="defaultValue"/>.</summary>
        public static Guid ParseGuid(this object value, Guid defaultValue)
        {
            if (value is Guid guid) return guid;
            return value != null && value != DBNull.Value && Guid.TryParse(value.ToString().Trim(), out Guid parsed) ? parsed : defaultValue;
        }

        /// <summary>The value as a Guid, else Guid.Empty.</summary>
        public static Guid ParseGuid(this object value) => ParseGuid(value, Guid.Empty);

        /// <summary>The text cut to at most <paramref name="maxLength"/> characters (null stays null).</summary>
        public static string TruncateString(string value, int maxLength) => value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);

        /// <summary>The text with its quotes doubled, for a SQL string literal.</summary>
        public static string EncodeDbString(string value) => value?.Replace("'", "''");

        private static bool IsNull(object value) => value == null || value == DBNull.Value;

        /// <summary>The value as text; empty for null/DBNull (callers split and trim the result unchecked).</summary>
        public static string ParseString(this object value) => IsNull(value) ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

        public static string ParseString(this object value, string defaultValue) => IsNull(value) ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);

        public static int ParseInt(this object value, int defaultValue) => IsNull(value) || (value is string s && !decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) ? defaultValue : ParseInt(value);

        /// <summary>The value as an integer (numbers are truncated, text parsed), else 0.</summary>
        public static int ParseInt(this object value)
        {
            if (IsNull(value)) return 0;
            if (value is bool b) return b ? 1 : 0;
            if (value is IConvertible && !(value is string)) return (int)Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return decimal.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal d) ? (int)d : 0;
        }

        /// <summary>The value as a decimal, else 0.</summary>
        public static double ParseDouble(this object value, double defaultValue) => IsNull(value) ? defaultValue : Convert.ToDouble(value, CultureInfo.InvariantCulture);

        public static decimal ParseDecimal(this object value, decimal defaultValue) => IsNull(value) ? defaultValue : ParseDecimal(value);

        public static decimal ParseDecimal(this object value)
        {
            if (IsNull(value)) return 0m;
            if (value is IConvertible && !(value is string)) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return decimal.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal d) ? d : 0m;
        }

        /// <summary>The value as a bool (bool, non-zero number, "true"/"1"), else false.</summary>
        public static bool ParseBool(this object value, bool defaultValue) => IsNull(value) ? defaultValue : ParseBool(value);

        public static bool ParseBool(this object value)
        {
            if (IsNull(value)) return false;
            if (value is bool b) return b;
            if (value is string s) return s.Trim() == "1" || bool.TryParse(s.Trim(), out bool p) && p;
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>The value as a DateTime (a DateTime or its text), else DateTime.MinValue.</summary>
        /// <summary>A time of the given zone as UTC.</summary>
        public static DateTime LocalTimeToUTC(DateTime localTime, TimeZoneInfo timeZone) =>
            TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified), timeZone ?? TimeZoneInfo.Local);

        public static DateTime ParseDateTime(this object value, DateTime defaultValue) => IsNull(value) ? defaultValue : ParseDateTime(value);

        public static DateTime ParseDateTime(this object value)
        {
            if (IsNull(value)) return DateTime.MinValue;
            if (value is DateTime dt) return dt;
            return DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime parsed) ? parsed : DateTime.MinValue;
        }
    }
}
