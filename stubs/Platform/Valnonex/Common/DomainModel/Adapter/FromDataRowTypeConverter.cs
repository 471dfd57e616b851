// Stand-in for the application platform: reads an object from a data row by column names.
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using AutoMapper;

namespace Valnonex.Common.DomainModel.Adapter
{
    public class FromDataRowTypeConverter<T> : ITypeConverter<DataRow, T>
    {
        public T Convert(DataRow source, T destination, ResolutionContext context)
        {
            return (T)FromDataRowTypeConverter.Read(source, typeof(T), string.Empty);
        }
    }

    /// <summary>
    /// A property takes the column of its name (case-insensitive). A property of a class type with
    /// no such column is read from the columns named with its name as prefix (Lock + UserId,
    /// CurrentVersion + Id, ...); it stays null when all of those are empty.
    /// </summary>
    public static class FromDataRowTypeConverter
    {
        public static object Read(DataRow row, Type type, string prefix)
        {
            object result = Activator.CreateInstance(type);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                string name = prefix + property.Name;
                DataColumn column = row.Table.Columns.Cast<DataColumn>().FirstOrDefault(c => string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase));
                if (column != null)
                {
                    object value = row[column];
                    if (value != DBNull.Value && value != null)
                        property.SetValue(result, ConvertValue(value, property.PropertyType));
                }
                else if (IsComplex(property.PropertyType))
                {
                    var nested = row.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (nested.Count > 0 && nested.Any(c => row[c] != DBNull.Value))
                        property.SetValue(result, Read(row, property.PropertyType, name));
                }
            }
            return result;
        }

        private static bool IsComplex(Type type)
        {
            return type.IsClass && type != typeof(string) && !type.IsArray && type.GetConstructor(Type.EmptyTypes) != null;
        }

        public static object ConvertValue(object value, Type target)
        {
            Type type = Nullable.GetUnderlyingType(target) ?? target;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, System.Convert.ToInt32(value));
            if (type == typeof(Guid)) return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            if (type == typeof(bool) && value is string text) return text == "1" || bool.Parse(text);
            if (type == typeof(DateTime) && value is string date) return DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof(string)) return value.ToString();
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
