// Stand-in for the application platform: a column value read from a data row, or the default when the row has none.
using System;
using System.Data;

namespace Valnonex.Common
{
    public struct DataRowValue<T>
    {
        public DataRowValue(T value, bool hasValue)
        {
            Value = value;
            HasValue = hasValue;
        }

        public T Value { get; }

        public bool HasValue { get; }
    }

    public static class DataRowValueExtensions
    {
        /// <summary>The column's value converted to T; the default when the column is missing or DBNull.</summary>
        public static DataRowValue<T> GetValue<T>(this DataRow row, string column, T defaultValue)
        {
            if (row == null || !row.Table.Columns.Contains(column) || row[column] is DBNull)
                return new DataRowValue<T>(defaultValue, false);
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object raw = row[column];
            object value = type.IsInstanceOfType(raw) ? raw : type == typeof(Guid) ? new Guid(raw.ToString()) : Convert.ChangeType(raw, type);
            return new DataRowValue<T>((T)value, true);
        }
    }
}
