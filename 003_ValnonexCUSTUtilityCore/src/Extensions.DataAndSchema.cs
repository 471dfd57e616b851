using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.SqlClient;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
	/// <summary>
	/// The `Extensions` class provides extension methods to facilitate common tasks involving data manipulation, 
	/// specifically related to `DataRow` and `DataTable` objects. These methods allow for retrieving and setting values 
	/// from a `DataRow` based on column names in a flexible way that includes handling for specific data types such 
	/// as `int`, `bool`, `Guid`, and `DateTime`. Additionally, it supports utility operations like converting `DBNull` 
	/// values to `null`, combining `SqlParameters` with necessary properties like `DbType` and `Value`, and processing 
	/// binary data in a `DataTable`. Other functions enable loading data from `SchemaBase` and `SPSAttribute` objects 
	/// and transforming cardinality into UML notation.
	/// </summary>
	public static partial class Extensions
	{
		#region DataRow

		#region GetValue

		/// <summary>
		/// Retrieves an integer value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the integer value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the integer value or `null` if the value is `DBNull`.</returns>
		public static int? GetNInteger(this DataRow row, string columnName, IFormatProvider formatProvider = null)
		{
			// Convert.ToInt32 rounds fractional values to the nearest even integer (for example,
			// 2.5 gives 2) and throws an OverflowException outside the Int32 range. String cells
			// are parsed with the given provider, or with the invariant culture by default.
			if (row.IsNull(columnName)) return null;
			else return Convert.ToInt32(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves an integer value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the integer value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the integer value or `null` if the value is `DBNull`.</returns>
		public static int? GetNInteger(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToInt32(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a boolean value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the boolean value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the boolean value or `null` if the value is `DBNull`.</returns>
		public static bool? GetNBool(this DataRow row, string columnName, IFormatProvider formatProvider = null)
		{
			// Convert.ToBoolean maps numeric cells to true when they are non-zero. String cells
			// must read "True" or "False", ignoring case, or a FormatException is thrown.
			if (row.IsNull(columnName)) return null;
			else return Convert.ToBoolean(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a boolean value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the boolean value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the boolean value or `null` if the value is `DBNull`.</returns>
		public static bool? GetNBool(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToBoolean(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a long integer value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the long integer value.</param>
		/// <param name="column">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the long integer value or null if the value is `DBNull`.</returns>
		public static long? GetNLong(this DataRow row, string column, IFormatProvider formatProvider = null)
		{
			// Convert.ToInt64 rounds fractional values to even and throws an OverflowException
			// outside the Int64 range.
			if (row.IsNull(column)) return null;
			else return Convert.ToInt64(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a long integer value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the long integer value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the long integer value or null if the value is `DBNull`.</returns>
		public static long? GetNLong(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToInt64(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a decimal value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the decimal value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the decimal value or null if the value is `DBNull`.</returns>
		public static decimal? GetNDecimal(this DataRow row, string columnName, IFormatProvider formatProvider = null)
		{
			// Convert.ToDecimal throws an OverflowException for double values beyond the decimal
			// range. String cells are parsed with the invariant culture unless a provider is
			// passed.
			if (row.IsNull(columnName)) return null;
			else return Convert.ToDecimal(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a decimal value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the decimal value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the decimal value or null if the value is `DBNull`.</returns>
		public static decimal? GetNDecimal(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToDecimal(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a double value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the double value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the double value or null if the value is `DBNull`.</returns>
		public static double? GetNDouble(this DataRow row, string columnName, IFormatProvider formatProvider = null)
		{
			// With the invariant default, a string cell such as "1,5" is not read as one and a
			// half, because the comma is a group separator there.
			if (row.IsNull(columnName)) return null;
			else return Convert.ToDouble(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a double value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the double value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the double value or null if the value is `DBNull`.</returns>
		public static double? GetNDouble(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToDouble(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a Guid value from a specified column in a `DataRow`, returning `null` if the value is `DBNull` or not a Guid.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the Guid value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <returns>Returns the Guid value or null if the value is `DBNull` or not a Guid.</returns>
		public static Guid? GetNGuid(this DataRow row, string columnName)
		{
			if (row.IsNull(columnName)) return null;
			else
			{
				Guid? result;
				// Unboxing succeeds only when the cell holds a Guid. Any other stored type, such
				// as a Guid held as a string, makes the cast throw, and the catch turns that into
				// null.
				try { result = (Guid)row[columnName]; }
				catch (Exception) { result = null; }

				return result;
			}
		}

		/// <summary>
		/// Retrieves a Guid value from a specified column in a `DataRow`, returning `null` if the value is `DBNull` and converting `Guid.Empty` to `null` if required.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the Guid value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="emptyToNull">Whether to convert Guid.Empty to null.</param>
		/// <returns>Returns the Guid value or null if the value is `DBNull` or empty.</returns>
		public static Guid? GetNGuid(this DataRow row, string columnName, bool emptyToNull)
		{
			if (row.IsNull(columnName)) return null;
			else
			{
				Guid? result;
				// On a failed cast the method returns null at once, so the emptyToNull test below
				// sees only real Guids.
				try { result = (Guid)row[columnName]; }
				catch (Exception) { return null; }

				// With emptyToNull false, Guid.Empty is returned as a value and not as null.
				return result == Guid.Empty && emptyToNull ? null : result;
			}
		}

		/// <summary>
		/// Retrieves a Guid value from a specified column in a `DataRow`, returning `null` if the value is `DBNull` or not a Guid.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the Guid value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <returns>Returns the Guid value or null if the value is `DBNull` or not a Guid.</returns>
		public static Guid? GetNGuid(this DataRow row, DataColumn column)
		{
			if (row.IsNull(column)) return null;
			else
			{
				Guid? result;
				try { result = (Guid)row[column]; }
				catch (Exception) { result = null; }

				return result;
			}
		}

		/// <summary>
		/// Retrieves a Guid value from a specified column in a `DataRow`, returning `null` if the value is `DBNull` and converting `Guid.Empty` to `null` if required.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the Guid value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="emptyToNull">Whether to convert Guid.Empty to null.</param>
		/// <returns>Returns the Guid value or null if the value is `DBNull` or empty.</returns>
		public static Guid? GetNGuid(this DataRow row, DataColumn column, bool emptyToNull)
		{
			if (row.IsNull(column)) return null;
			else
			{
				Guid? result;
				try { result = (Guid)row[column]; }
				catch (Exception) { return null; }

				return result == Guid.Empty && emptyToNull ? null : result;
			}
		}

		/// <summary>
		/// Retrieves a DateTime value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the DateTime value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the DateTime value or null if the value is `DBNull`.</returns>
		public static DateTime? GetNDateTime(this DataRow row, string columnName, IFormatProvider formatProvider = null)
		{
			// A DateTime cell is returned unchanged. A string cell is parsed with the invariant
			// culture unless a provider is passed.
			if (row.IsNull(columnName)) return null;
			else return Convert.ToDateTime(row[columnName], formatProvider ?? CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Retrieves a DateTime value from a specified column in a `DataRow`, returning `null` if the value is `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the DateTime value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="formatProvider">An optional format provider for converting the value (default is `InvariantCulture`).</param>
		/// <returns>Returns the DateTime value or null if the value is `DBNull`.</returns>
		public static DateTime? GetNDateTime(this DataRow row, DataColumn column, IFormatProvider formatProvider = null)
		{
			if (row.IsNull(column)) return null;
			else return Convert.ToDateTime(row[column], formatProvider ?? CultureInfo.InvariantCulture);
		}

		#endregion // GetValue

		#region SetValue

		/// <summary>
		/// Sets a value in a specified column of a `DataRow`, with optional handling for empty strings, GUIDs, DateTime objects, and string truncation.
		/// </summary>
		/// <param name="row">The `DataRow` in which to set the value.</param>
		/// <param name="columnName">The name of the column where the value will be set.</param>
		/// <param name="value">The value to set in the column.</param>
		/// <param name="emptyStringToNull">Whether to convert empty strings to DBNull (default is true).</param>
		/// <param name="emptyGuidToNull">Whether to convert empty GUIDs to DBNull (default is true).</param>
		/// <param name="minDateToNull">Whether to convert minimum DateTime values to DBNull (default is true).</param>
		/// <param name="stringClip">Defines how to clip strings that exceed the column's max length (default is Truncate).</param>
		public static void SetValue(this DataRow row, string columnName, object value,
			bool emptyStringToNull = true, bool emptyGuidToNull = true, bool minDateToNull = true,
			StringClip stringClip = StringClip.Truncate)
		{
			// The name lookup needs the row's table, so a detached row without a table, or a null
			// row, is rejected here with an explicit message.
			if (row?.Table == null) throw new NullReferenceException("DataRow.SetValue: the argument row and its table must not be null.");
			// The column is checked before the lookup so that an unknown name reports both the
			// column and the table name.
			if (!row.Table.Columns.Contains(columnName)) throw new IndexOutOfRangeException("DataRow.SetValue: '" + columnName + "' is not a column in table '" + row.Table.TableName + "'.");

			DataColumn column = row.Table.Columns[columnName];
			SetValue(row, column, value, emptyStringToNull, emptyGuidToNull, minDateToNull, stringClip);
		}

		/// <summary>
		/// Sets a value in a specified column of a `DataRow`, with optional handling for empty strings, GUIDs, DateTime objects, and string truncation.
		/// </summary>
		/// <param name="row">The `DataRow` in which to set the value.</param>
		/// <param name="column">The column where the value will be set.</param>
		/// <param name="value">The value to set in the column.</param>
		/// <param name="emptyStringToNull">Whether to convert empty strings to DBNull (default is true).</param>
		/// <param name="emptyGuidToNull">Whether to convert empty GUIDs to DBNull (default is true).</param>
		/// <param name="minDateToNull">Whether to convert minimum DateTime values to DBNull (default is true).</param>
		/// <param name="stringClip">Defines how to clip strings that exceed the column's max length (default is Truncate).</param>
		public static void SetValue(this DataRow row, DataColumn column, object value,
			bool emptyStringToNull = true, bool emptyGuidToNull = true, bool minDateToNull = true,
			StringClip stringClip = StringClip.Truncate)
		{
			// Only a literal null value is checked against AllowDBNull here. Values that the
			// branches below turn into DBNull (empty strings, Guid.Empty, minimum dates) are left
			// to the DataRow's own constraint handling.
			if (!column.AllowDBNull && value == null) throw new InvalidDataException($"DataRow.SetValue: column '{column.ColumnName}' does not allow null values.");

			if (value == null) row[column] = DBNull.Value;
			else
			{
				if (value is string str)
				{
					// The empty-string test comes before clipping. With emptyStringToNull false,
					// an empty string falls through and is stored as is, since clipping an empty
					// string changes nothing.
					if (string.IsNullOrEmpty(str) && emptyStringToNull) row[column] = DBNull.Value;
					else if (column.MaxLength > 0 && stringClip == StringClip.Ellipse) row[column] = str.EllipseString(column.MaxLength);
					else if (column.MaxLength > 0 && stringClip == StringClip.Truncate) row[column] = Strings.Substring(str, 0, column.MaxLength);
					else row[column] = str;
				}
				else
				{
					// Only a boxed Guid equal to Guid.Empty is affected. A Guid? that is null
					// arrives here as a null value and was already handled above.
					if (value is Guid && (Guid)value == Guid.Empty && emptyGuidToNull) row[column] = DBNull.Value;
					else
					{
						// The DateTime is compared with the DateTime value of SqlDateTime.MinValue.
						// SqlDateTime.MinValue is 1753-01-01, the smallest SQL
						// Server datetime, and a value equal to it becomes DBNull when
						// minDateToNull is set.
						if (value is DateTime && (DateTime)value <= SqlDateTime.MinValue.Value &&
						    minDateToNull) row[column] = DBNull.Value;
						else row[column] = value;
					}
				}
			}
		}

		/// <summary>
		/// Sets a value in a specified column of a `DataRow` if a provided active flag is true, with optional handling for empty strings, GUIDs, and DateTime objects.
		/// </summary>
		/// <param name="row">The `DataRow` in which to set the value.</param>
		/// <param name="columnName">The name of the column where the value will be set.</param>
		/// <param name="value">The value to set in the column.</param>
		/// <param name="active">Indicates whether the value should be set.</param>
		/// <param name="emptyStringToNull">Whether to convert empty strings to DBNull (default is true).</param>
		/// <param name="emptyGuidToNull">Whether to convert empty GUIDs to DBNull (default is true).</param>
		/// <param name="minDateToNull">Whether to convert minimum DateTime values to DBNull (default is true).</param>
		public static void SetValueIfActive(this DataRow row, string columnName, object value, bool active,
			bool emptyStringToNull = true, bool emptyGuidToNull = true, bool minDateToNull = true)
		{
			// An inactive call always writes DBNull. It therefore throws for a non-nullable column
			// even when a value was supplied. Columns[columnName] returns null for an unknown
			// name, so this line then throws a NullReferenceException.
			if (!row.Table.Columns[columnName].AllowDBNull && (!active || value == null)) throw new InvalidDataException($"Row '{columnName}' does not allow null values.");

			// Unlike SetValue, this path applies no string clipping, so an over-long string
			// reaches the column unchanged.
			if (!active || value == null) row[columnName] = DBNull.Value;
			else
			{
				if (value is string && string.IsNullOrEmpty((string)value) && emptyStringToNull) row[columnName] = DBNull.Value;
				else
				{
					if (value is Guid && (Guid)value == Guid.Empty && emptyGuidToNull) row[columnName] = DBNull.Value;
					else
					{						
						// This uses the same SqlDateTime comparison as SetValue. Dates at the SQL
						// minimum become DBNull when minDateToNull is set.
						if (value is DateTime && (DateTime)value <= SqlDateTime.MinValue.Value && minDateToNull) row[columnName] = DBNull.Value;
						else row[columnName] = value;
					}
				}
			}
		}

		#endregion // SetValue

		#region TryGetValue

		/// <summary>
		/// Attempts to get the string value from a column in a `DataRow`, returning whether the value is not `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="result">The string value retrieved from the column, or an empty string if the value is `DBNull`.</param>
		/// <returns>True if the value is not `DBNull`, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, string columnName, out string result)
		{
			// Convert.ToString turns DBNull into an empty string, so result is "" whenever the
			// method returns false.
			result = Convert.ToString(row[columnName]);
			return !row.IsNull(columnName);
		}

		/// <summary>
		/// Attempts to get the string value from a column in a `DataRow`, returning whether the value is not `DBNull`.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="result">The string value retrieved from the column, or an empty string if the value is `DBNull`.</param>
		/// <returns>True if the value is not `DBNull`, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, DataColumn column, out string result)
		{
			result = Convert.ToString(row[column]);
			return !row.IsNull(column);
		}

		/// <summary>
		/// Attempts to get the integer value from a column in a `DataRow`, returning whether the value is a number. If the value is not a number, it returns 0.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="result">The integer value retrieved from the column, or 0 if the value is `DBNull` or not a number.</param>
		/// <returns>True if the value is a number, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, string columnName, out int result)
		{
			// Convert.ToInt32 is called here without a format provider, so string cells are parsed
			// with the current culture, unlike the invariant default of GetNInteger.
			bool isNumber = IsNumber(row[columnName], false);
			// For a double cell, Convert.ToInt32 rounds to the nearest even integer. For example,
			// 2.5 gives 2 and 3.5 gives 4. Values outside the Int32 range throw an
			// OverflowException.
			result = isNumber ? Convert.ToInt32(row[columnName]) : 0;
			return isNumber;
		}

		/// <summary>
		/// Attempts to get the integer value from a column in a `DataRow`, returning whether the value is a number. If the value is not a number, it returns 0.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="result">The integer value retrieved from the column, or 0 if the value is `DBNull` or not a number.</param>
		/// <returns>True if the value is a number, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, DataColumn column, out int result)
		{
			bool isNumber = IsNumber(row[column], false);
			result = isNumber ? Convert.ToInt32(row[column]) : 0;
			return isNumber;
		}

		/// <summary>
		/// Attempts to get the GUID value from a column in a `DataRow`, returning whether the value is not `DBNull`. If the value is not a GUID, it returns an empty GUID.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="columnName">The name of the column to retrieve the value from.</param>
		/// <param name="result">The GUID value retrieved from the column, or an empty GUID if the value is `DBNull` or not a valid GUID.</param>
		/// <returns>True if the value is not `DBNull`, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, string columnName, out Guid result)
		{
			// The pattern match succeeds only when the cell holds a boxed Guid. A string cell
			// containing Guid text yields Guid.Empty, yet the method still returns true because
			// the cell is not DBNull.
			result = row[columnName] is Guid guid ? guid : Guid.Empty;
			return !row.IsNull(columnName);
		}

		/// <summary>
		/// Attempts to get the GUID value from a column in a `DataRow`, returning whether the value is not `DBNull`. If the value is not a GUID, it returns an empty GUID.
		/// </summary>
		/// <param name="row">The `DataRow` from which to retrieve the value.</param>
		/// <param name="column">The column to retrieve the value from.</param>
		/// <param name="result">The GUID value retrieved from the column, or an empty GUID if the value is `DBNull` or not a valid GUID.</param>
		/// <returns>True if the value is not `DBNull`, otherwise false.</returns>
		public static bool TryGetValue(this DataRow row, DataColumn column, out Guid result)
		{
			// Same rule as the overload above. Guid.Empty with a true return means the cell held a
			// non-Guid value.
			result = row[column] is Guid guid ? guid : Guid.Empty;
			return !row.IsNull(column);
		}

		#endregion // TryGetValue

		#endregion // DataRow

		#region DataTable

		/// <summary>
		/// Replaces binary columns in a DataTable with hex-encoded strings.
		/// </summary>
		/// <param name="dataTable">The DataTable in which to replace binary columns.</param>
		public static void ReplaceBinaryColumns(this DataTable dataTable)
		{
			// Binary columns are gathered into a separate list first. The loop below adds and
			// removes columns, and changing a DataColumnCollection while enumerating it would
			// throw.
			List<DataColumn> binaryColumns = new List<DataColumn>();
			foreach (DataColumn column in dataTable.Columns)
				if (column.DataType == typeof(byte[])) binaryColumns.Add(column);

			foreach (DataColumn column in binaryColumns)
			{				
				int originalColumnOrdinal = column.Ordinal;
				string originalColumnName = column.ColumnName;

				// The temporary name is wrapped in four underscores on each side so that it cannot
				// equal the binary column's own name, which still exists at this point. For
				// example, "Data" becomes "____Data____" until the original is removed.
				BinaryDataColumn hexidecimalColumn = new BinaryDataColumn("____" + originalColumnName + "____");
				dataTable.Columns.Add(hexidecimalColumn);

				// Each byte array is written as "0x" followed by two uppercase hex digits per
				// byte. For example, bytes 0A FF give "0x0AFF", and an empty array gives "0x". A
				// DBNull cell stays DBNull.
				foreach (DataRow row in dataTable.Rows)
					row[hexidecimalColumn] = row.IsNull(column) ? DBNull.Value :
						(object)("0x" + ((byte[])row[column]).ToHexString(StringCase.UpperCase));
				
				// The original column must be removed before the rename below. Otherwise two
				// columns would briefly share the same name, which the collection rejects.
				dataTable.Columns.Remove(column);
				hexidecimalColumn.ColumnName = originalColumnName;
				// The new column was appended at the end, so moving it back to the saved ordinal
				// keeps the table's column order unchanged for callers that read by index.
				hexidecimalColumn.SetOrdinal(originalColumnOrdinal);
			}
		}

		#region CellChanged

		/// <summary>
		/// Checks if the value of a specified column in a DataRow has changed by comparing the original and current row versions.
		/// </summary>
		/// <param name="row">The DataRow in which to check the column value change.</param>
		/// <param name="columnName">The name of the column to check for changes.</param>
		/// <returns>True if the column value has changed (i.e., the row is in a Modified state), otherwise false.</returns>
		public static bool CellChanged(this DataRow row, string columnName)
		{
			// RowState is checked first and the && short-circuits. Added and Detached rows have no
			// Original version, so reading it would throw. Only Modified rows are compared, so an
			// Added row always reports false.
			return row.RowState == DataRowState.Modified &&
			       !object.Equals(
				       row[columnName, DataRowVersion.Original],
				       row[columnName, DataRowVersion.Current]);
		}

		/// <summary>
		/// Checks if the value of a specified column in a DataRow has changed by comparing the original and current row versions.
		/// </summary>
		/// <param name="row">The DataRow in which to check the column value change.</param>
		/// <param name="column">The DataColumn in which to check whether vale has changed.</param>
		/// <returns>True if the column value has changed (i.e., the row is in a Modified state), otherwise false.</returns>
		public static bool CellChanged(this DataRow row, DataColumn column)
		{
			// Same rule as the overload above. object.Equals compares the boxed values by value,
			// and two DBNull cells count as equal.
			return row.RowState == DataRowState.Modified &&
			       !object.Equals(
				       row[column, DataRowVersion.Original],
				       row[column, DataRowVersion.Current]);
		}

		#endregion CellChanged

		#endregion // DataTable

		#region SqlCommand

		/// <summary>
		/// Adds a new SqlParameter to the provided list of SqlParameters with the specified parameter name and database type.
		/// </summary>
		/// <param name="list">The list of SqlParameters to which the new parameter will be added.</param>
		/// <param name="parameterName">The name of the SQL parameter to add.</param>
		/// <param name="dbType">The database type of the SQL parameter.</param>
		/// <returns>The newly created SqlParameter, added to the provided list.</returns>
		public static SqlParameter Add(this ICollection<SqlParameter> list, string parameterName, SqlDbType dbType)
		{
			SqlParameter parameter = new SqlParameter(parameterName, dbType);
			list.Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new SqlParameter to the provided list of SqlParameters with the specified parameter name, database type, and value.
		/// </summary>
		/// <param name="list">The list of SqlParameters to which the new parameter will be added.</param>
		/// <param name="parameterName">The name of the SQL parameter to add.</param>
		/// <param name="dbType">The database type of the SQL parameter.</param>
		/// <param name="value">The value to assign to the SqlParameter.</param>
		/// <returns>The newly created SqlParameter, added to the provided list with its value set.</returns>
		public static SqlParameter Add(this ICollection<SqlParameter> list, string parameterName, SqlDbType dbType, object value)
		{
			// The value is stored exactly as passed. A null value is not turned into DBNull here.
			SqlParameter parameter = new SqlParameter(parameterName, dbType) {Value = value};
			list.Add(parameter);
			return parameter;
		}

		#endregion // SqlCommand

		#region SqlParameterTable

		/// <summary>
		/// Converts a `DBNull` value to `null`; otherwise, returns the original value.
		/// </summary>
		/// <param name="value">The value to evaluate and convert if necessary.</param>
		/// <returns>Returns `null` if the value is `DBNull`, otherwise returns the original value.</returns>
		public static object DbNullToNull(this object value) => value == null || value is DBNull ? null : value;

		#endregion // SqlParameterTable

		#region DataRows

		/// <summary>
		/// Converts the rows of a `DataTable` into a list of `DataRow` objects.
		/// </summary>
		/// <param name="table">The `DataTable` from which to convert the rows.</param>
		/// <returns>Returns a list of `DataRow` objects from the specified `DataTable`.</returns>
		public static List<DataRow> DataRows(this DataTable table) => table.Rows.OfType<DataRow>().ToList();

		/// <summary>
		/// Retrieves the first row from a `DataTable` and determines if the table contains any rows.
		/// </summary>
		/// <param name="table">The `DataTable` from which to retrieve the first row.</param>
		/// <param name="row">When this method returns, contains the first `DataRow` from the `DataTable` if it contains any rows; otherwise, contains `null`. This parameter is passed uninitialized.</param>
		/// <returns>Returns true if the `DataTable` contains rows and retrieves the first row; otherwise, returns false.</returns>
		public static bool FirstRow(this DataTable table, out DataRow row)
		{
			bool hasRows = table.Rows.Count > 0;
			// Only the first row is returned. With no rows, row is null and the method returns
			// false.
			row = hasRows ? table.Rows[0] : null;
			return hasRows;
		}

		#endregion // DataRows

		#region SchemaBase

		/// <summary>
		/// Returns a formatted string containing the name of the specified `BasicSchemaPublicClass` and its display name, if available.
		/// </summary>
		/// <param name="cls">The `BasicSchemaPublicClass` for which the full name is to be generated.</param>
		/// <returns>Returns a string that concatenates the name of the `BasicSchemaPublicClass` and its display name, if available.</returns>
		public static string FullName(this BasicSchemaPublicClass cls) =>
			cls.Name + (string.IsNullOrWhiteSpace(cls.DisplayName) ||
			            string.Equals(cls.DisplayName, cls.Name, StringComparison.OrdinalIgnoreCase)
				? ""
				: $" ({cls.DisplayName})");

		/// <summary>
		/// Checks if the specified `ObjectType` is classified as simple based on its data definition class type.
		/// </summary>
		/// <param name="type">The `ObjectType` to check for simplicity.</param>
		/// <returns>Returns true if the `ObjectType` is classified as simple; otherwise, returns false.</returns>
		[Obsolete("Please use extension method IsSimpleType()", error: true)]
		public static bool IsSimplyType(this ObjectType type) => 
			type.BaseDataDefinition.ClassType == ObjectClassType.ClassIsSimpleType;


		/// <summary>
		/// Determines whether the specified `ObjectClass` is of a simple type based on its class type.
		/// </summary>
		/// <param name="cls">The `ObjectClass` to evaluate.</param>
		/// <returns>Returns true if the specified `ObjectClass` is of type `ClassIsSimpleType` or `ClassIsSimpleClass`; otherwise, returns false.</returns>
		public static bool IsSimpleClass(this ObjectClass cls) =>
			cls.ClassType.In(ObjectClassType.ClassIsSimpleType, ObjectClassType.ClassIsSimpleClass);

		/// <summary>
		/// Retrieves the name of the class to which a given `SPSAttribute` belongs.
		/// </summary>
		/// <param name="attribute">The `SPSAttribute` for which to find the belonging class name.</param>
		/// <returns>Returns the name of the class that the attribute belongs to, or `null` if the attribute is not found in the schema reader.</returns>
		public static string BelongsToClassName(this SPSAttribute attribute)
		{
			// The attribute is looked up by its ID. When the schema reader has no entry for it,
			// the null-conditional below yields null and no exception is thrown.
			SPSReaderAttribute readerAttribute = SPSDataEngineSchemaReader.GetReaderAttribute(attribute.ID);
			return readerAttribute?.BelongsToClass;
		}

		/// <summary>
		/// Retrieves the ID of the class to which a given `SPSAttribute` belongs.
		/// </summary>
		/// <param name="attribute">The `SPSAttribute` for which to find the belonging class ID.</param>
		/// <returns>Returns the ID of the class that the attribute belongs to, or `null` if the attribute is not found in the schema reader.</returns>
		public static Guid? BelongsToClassId(this SPSAttribute attribute)
		{
			SPSReaderAttribute readerAttribute = SPSDataEngineSchemaReader.GetReaderAttribute(attribute.ID);
			return readerAttribute?.BelongsToClassID;
		}

		/// <summary>
		/// Converts the `Cardinality` enum value to its corresponding string representation in UML format.
		/// </summary>
		/// <param name="cardinality">The `Cardinality` enum value to be converted.</param>
		/// <returns>A string representing the cardinality in UML notation.</returns>
		public static string ToUml(this Cardinality cardinality)
		{
			// Any value outside the four listed cardinalities, including combined or undefined
			// values, maps to "?..?" and not to an exception.
			switch (cardinality)
			{
				case Cardinality.One: return "1";
				case Cardinality.OneOrMany: return "1..n";
				case Cardinality.ZeroOrOne: return "0..1";
				case Cardinality.ZeroOrMany: return "0..n";
				default: return "?..?";
			}
		}

		#endregion // SchemaBase

		#region SPSAttribute

		/// <summary>
		/// Loads data into a `DataSet` using the specified `FragmentRequestBase` and returns the resulting `DataSet`.
		/// </summary>
		/// <param name="request">The `FragmentRequestBase` used to load the data into a `DataSet`.</param>
		/// <returns>Returns a `DataSet` containing the loaded data.</returns>
		public static DataSet LoadData(this FragmentRequestBase request)
		{
			// Load must run before DataSet is read, because this helper only returns the request's
			// DataSet after loading.
			request.Load();
			return request.DataSet;
		}

		/// <summary>
		/// Loads data into a `DataSet` using the specified `FragmentRequestReport`, and returns the resulting `DataSet`.
		/// </summary>
		/// <param name="request">The `FragmentRequestReport` used to load the data into a `DataSet`.</param>
		/// <returns>Returns a `DataSet` containing the loaded data.</returns>
		public static DataSet LoadData(this FragmentRequestReport request)
		{
			request.Load();
			return request.DataSet;
		}

		/// <summary>
		/// Retrieves the column name of a `BaseExpression` by reading the private field `_dataSetColumnName` via reflection.
		/// </summary>
		/// <param name="col">The `BaseExpression` from which the column name is to be retrieved.</param>
		/// <returns>Returns the column name associated with the `BaseExpression` or `null` if the column name is not assigned.</returns>
		public static string ColumnName(this BaseExpression col) =>
			(string) Assembly
				.GetAssembly(typeof(BaseExpression))
				.GetType("talnerex.SPS.DataLayer.Query.BaseExpression")
				.GetField("_dataSetColumnName", 
					BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public)
				?.GetValue(col);

		#endregion // SPSAttribute

		#region IncludedClasses

		/// <summary>
		/// Collects and returns all related classes of an `ObjectType`, filtered by cardinality.
		/// </summary>
		/// <param name="objectType">The `ObjectType` from which to retrieve related classes.</param>
		/// <param name="selection">The `CardinalitySelection` by which to filter the classes.</param>
		/// <returns>Returns an array of `ClassInclusion` objects based on the selected cardinality.</returns>
		public static ClassInclusion[] IncludedClasses(this ObjectType objectType,
			CardinalitySelection selection = CardinalitySelection.All)
		{
			List<ClassInclusion> classes = new List<ClassInclusion>();
			// Each flag is tested on its own, so a combined selection adds several groups. The
			// output order is always One, ZeroOrOne, OneOrMany, ZeroOrMany, whatever order the
			// flags are given in.
			if (selection.HasFlag(CardinalitySelection.One))
				classes.AddRange(objectType.RelatedClassesSingleMandatory.Select(c =>
					new ClassInclusion(c, Cardinality.One)));

			if (selection.HasFlag(CardinalitySelection.ZeroOrOne))
				classes.AddRange(objectType.RelatedClassesSingleOptional.Select(c =>
					new ClassInclusion(c, Cardinality.ZeroOrOne)));

			if (selection.HasFlag(CardinalitySelection.OneOrMany))
				classes.AddRange(objectType.RelatedClassesMultiMandatory.Select(c =>
					new ClassInclusion(c, Cardinality.OneOrMany)));

			if (selection.HasFlag(CardinalitySelection.ZeroOrMany))
				classes.AddRange(objectType.RelatedClassesMultiOptional.Select(c =>
					new ClassInclusion(c, Cardinality.ZeroOrMany)));

			return classes.ToArray();
		}

		/// <summary>
		/// Retrieves all included classes from an `SPSType` instance based on the specified cardinality selection.
		/// </summary>
		/// <param name="spsType">The `SPSType` instance from which to retrieve the included classes.</param>
		/// <param name="selection">The cardinality selection criteria to filter the included classes.</param>
		/// <returns>Returns an array of `SPSClassInclusion` instances containing the included classes based on the specified cardinality selection.</returns>
		public static SPSClassInclusion[] IncludedClasses(this SPSType spsType,
			CardinalitySelection selection = CardinalitySelection.All)
		{
			// No deduplication is done. A class listed under more than one cardinality appears
			// once for each cardinality.
			List<SPSClassInclusion> classes = new List<SPSClassInclusion>();
			// Here the output order is One, OneOrMany, ZeroOrOne, ZeroOrMany, which differs from
			// the ObjectType overload above. Callers that depend on order must not treat the two
			// overloads as interchangeable.
			if (selection.HasFlag(CardinalitySelection.One))
			{
				foreach (SPSClass cls in spsType.ClassesManadatory)
					classes.Add(new SPSClassInclusion(spsType, cls, Cardinality.One));
			}

			if (selection.HasFlag(CardinalitySelection.OneOrMany))
			{
				foreach (SPSClass cls in spsType.ClassesManadatoryMulti)
					classes.Add(new SPSClassInclusion(spsType, cls, Cardinality.OneOrMany));
			}

			if (selection.HasFlag(CardinalitySelection.ZeroOrOne))
			{
				foreach (SPSClass cls in spsType.ClassesOptional)
					classes.Add(new SPSClassInclusion(spsType, cls, Cardinality.ZeroOrOne));
			}

			if (selection.HasFlag(CardinalitySelection.ZeroOrMany))
			{
				foreach (SPSClass cls in spsType.ClassesOptionalMulti)
					classes.Add(new SPSClassInclusion(spsType, cls, Cardinality.ZeroOrMany));
			}

			return classes.ToArray();
		}

		/// <summary>
		/// Collects and returns all mandatory classes of an `ObjectType`.
		/// </summary>
		/// <param name="objectType">The `ObjectType` from which to retrieve mandatory classes.</param>
		/// <returns>Returns an array of `ClassInclusion` instances based on the mandatory classes.</returns>
		public static ClassInclusion[] IncludedMandatoryClasses(this ObjectType objectType)
		{
			// Single mandatory classes come first, followed by multi mandatory ones. Both lists
			// are read fully, and the result is empty when neither has entries.
			List<ClassInclusion> classes = objectType.RelatedClassesSingleMandatory.Select(c =>
				new ClassInclusion(c, Cardinality.One)).ToList();
			classes.AddRange(objectType.RelatedClassesMultiMandatory.Select(c =>
				new ClassInclusion(c, Cardinality.OneOrMany)));
			return classes.ToArray();
		}

		/// <summary>
		/// Collects and returns all optional classes of an `ObjectType`.
		/// </summary>
		/// <param name="objectType">The `ObjectType` from which to retrieve optional classes.</param>
		/// <returns>Returns an array of `ClassInclusion` instances based on the optional classes.</returns>
		public static ClassInclusion[] IncludedOptionalClasses(this ObjectType objectType)
		{
			// Single optional classes come before multi optional ones, tagged ZeroOrOne and
			// ZeroOrMany respectively.
			List<ClassInclusion> classes = objectType.RelatedClassesSingleOptional.Select(c =>
				new ClassInclusion(c, Cardinality.ZeroOrOne)).ToList();
			classes.AddRange(objectType.RelatedClassesMultiOptional.Select(c =>
				new ClassInclusion(c, Cardinality.ZeroOrMany)));
			return classes.ToArray();
		}

		/// <summary>
		/// Collects and returns classes of an `ObjectType` based on the single cardinality.
		/// </summary>
		/// <param name="objectType">The `ObjectType` from which to retrieve the classes.</param>
		/// <returns>Returns an array of `ClassInclusion` instances containing classes with single cardinality.</returns>
		public static ClassInclusion[] IncludedSingleClasses(this ObjectType objectType)
		{
			// Mandatory entries come before optional ones, tagged One and ZeroOrOne respectively.
			List<ClassInclusion> classes = objectType.RelatedClassesSingleMandatory.Select(c =>
				new ClassInclusion(c, Cardinality.One)).ToList();
			classes.AddRange(objectType.RelatedClassesSingleOptional.Select(c =>
				new ClassInclusion(c, Cardinality.ZeroOrOne)));
			return classes.ToArray();
		}


		/// <summary>
		/// Collects and returns classes of an `ObjectType` based on the multi cardinality.
		/// </summary>
		/// <param name="objectType">The `ObjectType` from which to retrieve the classes.</param>
		/// <returns>Returns an array of `ClassInclusion` instances containing classes with multi cardinality.</returns>
		public static ClassInclusion[] IncludedMultiClasses(this ObjectType objectType)
		{
			// Mandatory entries come before optional ones, tagged OneOrMany and ZeroOrMany
			// respectively.
			List<ClassInclusion> classes = objectType.RelatedClassesMultiMandatory.Select(c =>
				new ClassInclusion(c, Cardinality.OneOrMany)).ToList();
			classes.AddRange(objectType.RelatedClassesMultiOptional.Select(c =>
				new ClassInclusion(c, Cardinality.ZeroOrMany)));
			return classes.ToArray();
		}

		#endregion // IncludedClasses

		#region Attributes

		/// <summary>
		/// Retrieves a list of all attributes associated with a specified `ObjectClass`.
		/// </summary>
		/// <param name="objectClass">The `ObjectClass` from which to retrieve the attributes.</param>
		/// <returns>Returns a list of `ObjectAttribute` instances representing all attributes of the specified `ObjectClass`.</returns>
		public static List<ObjectAttribute> AllAttributes(this ObjectClass objectClass) => 
			new List<ObjectAttribute>(objectClass.AttributeTable);

		/// <summary>
		/// Attempts to find an attribute of an `ObjectClass` by its ID.
		/// </summary>
		/// <param name="objectClass">The `ObjectClass` from which to retrieve the attribute.</param>
		/// <param name="attributeId">The ID of the attribute to find.</param>
		/// <param name="attribute">The found `ObjectAttribute` instance, or null if the attribute is not found.</param>
		/// <returns>Returns true if the attribute is found; otherwise, false.</returns>
		public static bool TryGetAttribute(this ObjectClass objectClass, Guid attributeId, out ObjectAttribute attribute)
		{
			// Every matching attribute is collected, but only the first is returned. If several
			// attributes share the ID, the earlier one in AttributeTable wins.
			List<ObjectAttribute> find =
				objectClass.AttributeTable.Where(a => a.ID == attributeId).ToList();
			attribute = find.Count > 0 ? find[0] : null;
			// The return value depends only on whether a match was found, so the out value is null
			// exactly when false is returned.
			return attribute != null;
		}

		#endregion // Attributes
	}
}
