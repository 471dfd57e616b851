/*
 * Turns user-supplied DataRow values into updates against a database row, either by writing them
 * into the row itself (UpdateRow) or by building SQL text fragments for them (UpdateFragment).
 * Both walk the database row's columns and skip TimeStamp, ID and any column the user row lacks.
 * Each remaining value passes through ConvertType to fit the column's type. The TimeStamp column
 * carries a Base64 text form of the row's byte version: UpdateRow writes it into the row, while
 * UpdateFragment compares it with the stored one and rejects a mismatch.
 */
using System;
using System.Data;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Generic
{
    public class DataService
    {
        
        /// <summary>
        /// Used only to warn about columns that UpdateFragment skips because of its allow-list.
        /// </summary>
        private readonly ILog _logger;

        protected const string TimestampFieldName = "TimeStamp";

        public DataService(ILog logger)
        {
            _logger = logger;
        }

        protected void UpdateRow(DataRow dbRow, DataRow userRow)
        {
            if (userRow.Table.Columns.Contains(TimestampFieldName))
            {
                string inputTimestamp = userRow[TimestampFieldName]?.ToString();
                if (!string.IsNullOrEmpty(inputTimestamp))
                {
                    // Decoding the Base64 text back to bytes and then calling AcceptChanges makes
                    // the user's timestamp part of the row's original version, so only the column
                    // assignments below remain as pending changes. AcceptChanges also commits
                    // anything already pending in the row.
                    dbRow[TimestampFieldName] = Convert.FromBase64String(inputTimestamp);
                    dbRow.AcceptChanges();
                }
            }

            foreach (DataColumn dbColumn in dbRow.Table.Columns)
            {
                if (dbColumn.ColumnName == TimestampFieldName ||
                    dbColumn.ColumnName == "ID" ||
                    !userRow.Table.Columns.Contains(dbColumn.ColumnName))
                {
                    continue;
                }

                var value = ConvertType(userRow[dbColumn.ColumnName], dbColumn.DataType);
                // Assigning only when the converted value differs leaves matching columns
                // untouched.
                if (!Equals(dbRow[dbColumn], value))
                {
                    dbRow[dbColumn] = value;
                }
            }
        }

        /// <summary>
        /// Unwraps a Newtonsoft JValue, maps null to DBNull, and coerces only Guid and int columns;
        /// every other column type gets the value back as is. Text that cannot be parsed becomes
        /// DBNull, e.g. "42" for an int column gives 42 and "4.5" gives DBNull. A long is converted
        /// with Convert.ChangeType, which throws OverflowException outside the int range.
        /// </summary>
        protected static object ConvertType(object value, Type type)
        {
            value = value is JValue valueObj ? valueObj.Value : value;

            if (value is null || value == DBNull.Value)
                return DBNull.Value;

            if (type == typeof(Guid))
            {
                if (!(value is Guid))
                {
                    string value_s = value.ToString();
                    value = Guid.TryParse(value_s, out Guid valueGuid) ? valueGuid : DBNull.Value;
                }
            }
            else if (type == typeof(int))
            {
                if (value is long)
                {
                    value = Convert.ChangeType(value, type);
                }
                else if (value.GetType() != type)
                {
                    string value_s = value.ToString();
                    value = int.TryParse(value_s, out int valueInt) ? valueInt : DBNull.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns null when no allowed column differs; otherwise it returns a column list and a
        /// matching select list. Example: Name changed to O'Hara and an int Count changed to 5 give
        /// "[Name],[Count]" and "'O''Hara' as [Name],'5' as [Count]". A null allowedColumns permits
        /// every column, and ddName only appears in the warning.
        /// </summary>
        protected Tuple<string, string> UpdateFragment(DataRow dbRow, DataRow userRow, string ddName,
            string[] allowedColumns)
        {
            var nameValue = new System.Collections.Generic.List<Tuple<string, string>>();
            if (userRow.Table.Columns.Contains(TimestampFieldName))
            {
                string inputTimestamp = userRow[TimestampFieldName]?.ToString();
                if (!String.IsNullOrEmpty(inputTimestamp))
                {
                    // The stored bytes are encoded to Base64 so they compare as text with the
                    // value the caller sent. Any difference means the row changed since it was
                    // read, and the whole update stops with an ArgumentException.
                    string curTimestamp = Convert.ToBase64String((byte[])dbRow[TimestampFieldName]);
                    if (!curTimestamp.Equals(inputTimestamp))
                    {
                        throw new ArgumentException("The object you want to update has been updated by another process!");
                    }
                }
            }

            foreach (DataColumn dbColumn in dbRow.Table.Columns)
            {
                var name = dbColumn.ColumnName;
                if (name == TimestampFieldName ||
                    name == "ID" ||
                    !userRow.Table.Columns.Contains(name))
                {
                    continue;
                }

                if (allowedColumns != null && !allowedColumns.Contains(name))
                {
                    _logger.Warning(
                        $"Column '{name}' of '{ddName}' data definition is not allowed to update");
                    continue;
                }

                var value = ConvertType(userRow[name], dbColumn.DataType);

                if (!(value is DBNull) && (dbColumn.DataType == typeof(String) || value is string))
                {
                    // Quotes in string values are doubled here so that ToQuotedLiteral can wrap
                    // them without escaping again. The escaped text is also what the comparison
                    // below sees.
                    value = value.ToString()?.Replace("'", "''");
                }

                if (!Equals(dbRow[dbColumn], value))
                {
                    nameValue.Add(new Tuple<string, string>($"[{name}]", value is DBNull ? "NULL" : ToQuotedLiteral(value)));
                }
            }

            return nameValue.Count == 0
                ? null
                : new Tuple<string, string>(nameValue.Select(s => s.Item1).Join(","),
                    nameValue.Select(s => s.Item2 + " as " + s.Item1).Join(","));
        }

        /// <summary>
        /// Wraps a value in single quotes. Non-string values are escaped here because the caller
        /// has escaped only strings.
        /// </summary>
        private static string ToQuotedLiteral(object value)
        {
            if (value is string text)
            {
                return $"'{text}'";
            }

            return $"'{(value.ToString() ?? string.Empty).Replace("'", "''")}'";
        }
    }
}
