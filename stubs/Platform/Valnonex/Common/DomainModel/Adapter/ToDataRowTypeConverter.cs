// Stand-in for the application platform: writes an object into a data row by column names.
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using AutoMapper;

namespace Valnonex.Common.DomainModel.Adapter
{
    public class ToDataRowTypeConverter<T> : ITypeConverter<T, DataRow>
    {
        /// <summary>Fills the given row (a row must be given: a bare row has no table to belong to).</summary>
        public DataRow Convert(T source, DataRow destination, ResolutionContext context)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination), "Mapping to a data row needs an existing row.");
            ToDataRowTypeConverter.Write(source, destination);
            return destination;
        }
    }

    /// <summary>Each readable property with a writable column of its name is written (null as DBNull, enums as numbers).</summary>
    public static class ToDataRowTypeConverter
    {
        public static void Write(object source, DataRow row)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                DataColumn column = row.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => string.Equals(c.ColumnName, property.Name, StringComparison.OrdinalIgnoreCase));
                if (column == null || column.ReadOnly) continue;
                object value = property.GetValue(source);
                if (value is Enum) value = System.Convert.ToInt32(value);
                row[column] = value ?? DBNull.Value;
            }
        }
    }
}
