// Stand-in for the application platform: typed reads of data rows.
using System.Data;

namespace Valnonex.Common.Extensions
{
    public static class DataRowExtensions
    {
        /// <summary>The column's value as T (DBNull, a missing column or null: default(T); GUID text, numbers and enums converted).</summary>
        public static T GetField<T>(this DataRow row, string column) =>
            row == null || !row.Table.Columns.Contains(column) ? default(T) : Stubs.Data.ValueConvert.To<T>(row[column]);

        /// <summary>The column's value as T, or the default given when the row has no value there.</summary>
        public static T GetField<T>(this DataRow row, string column, T defaultValue) =>
            row == null || !row.Table.Columns.Contains(column) || row.IsNull(column) ? defaultValue : Stubs.Data.ValueConvert.To<T>(row[column]);
    }
}
