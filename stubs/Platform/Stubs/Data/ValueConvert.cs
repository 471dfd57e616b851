// Stand-in for the application platform: value conversion between SQLite values and .NET types.
using System;
using System.Globalization;

namespace Stubs.Data
{
    public static class ValueConvert
    {
        /// <summary>A stored value as T (DBNull/null: default; GUID text, enums, nullables, numbers converted).</summary>
        public static T To<T>(object value) => (T)To(value, typeof(T));

        public static object To(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(Guid)) return value is byte[] b ? new Guid(b) : Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (target.IsEnum) return Enum.ToObject(target, value is string s ? Enum.Parse(target, s, true) : Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            if (target == typeof(bool) && value is string str) return str == "1" || str.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (target == typeof(DateTime) && value is string ds) return DateTime.Parse(ds, CultureInfo.InvariantCulture);
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>A value for a DataTable column of the given type (null: DBNull).</summary>
        public static object ToColumn(object value, Type columnType)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (columnType == typeof(object) || columnType.IsInstanceOfType(value)) return value;
            return To(value is Enum e && columnType != typeof(string) ? Convert.ToInt64(e) : value, columnType);
        }
    }
}
