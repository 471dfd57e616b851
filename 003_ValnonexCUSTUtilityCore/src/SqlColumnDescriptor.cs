/*
 * Turns the schema table that a data reader returns into typed column descriptors. Each row's
 * named columns are read into one descriptor, and the .NET type names are resolved with
 * Type.GetType. FromReaderSchemaTable orders the descriptors by ColumnOrdinal, so array position
 * follows result-set column order. The two string methods format a column for display.
 */
using System;
using System.Data;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public class SqlColumnDescriptor
    {
        public string ColumnName { get; private set; }

	    public int ColumnOrdinal { get; private set; }

	    public int ColumnSize { get; private set; }

	    public int NumericPrecision { get; private set; }

	    public int NumericScale { get; private set; }

	    public bool IsUnique { get; private set; }

	    public bool IsKey { get; private set; }

	    public Type DataType { get; private set; }

	    public bool AllowDbNull { get; private set; }

	    public Type ProviderSpecificDataType { get; private set; }

	    public string DataTypeName { get; private set; }


        public static SqlColumnDescriptor FromReaderSchemaTableRow(DataRow row)
        {
            return new SqlColumnDescriptor()
            {
                ColumnName = row.GetString("ColumnName"),
                DataTypeName = row.GetString("DataTypeName"),
                DataType = Type.GetType(row.GetString("DataType")),
                ProviderSpecificDataType = Type.GetType(row.GetString("ProviderSpecificDataType")),
                ColumnOrdinal = row.GetInteger("ColumnOrdinal"),
                ColumnSize = row.GetInteger("ColumnSize"),
                NumericPrecision = row.GetInteger("NumericPrecision"), 
                NumericScale = row.GetInteger("NumericScale"),
                IsUnique = row.GetBool("IsUnique"),
                IsKey = row.GetBool("IsKey"),
                AllowDbNull = row.GetBool("AllowDbNull")
            };
        }

        public static SqlColumnDescriptor[] FromReaderSchemaTable(DataTable table)
        {
            return table.Rows
                .Cast<DataRow>()
                .Select(row => FromReaderSchemaTableRow(row))
                .Sorted((a, b) => a.ColumnOrdinal.CompareTo(b.ColumnOrdinal))
                .ToArray();
        }

        public string ToTypeString()
        {
            // For example, a nullable "int" column gives "nullable INT" and a non-null one gives
            // "INT".
            return (AllowDbNull ? "nullable " : "") + DataTypeName.ToUpperInvariant();
        }

        public string ToFullString()
        {
            // For example, a non-null Id int column gives "[Id] INT NOT NULL, -- Int32".
            return $@"[{ColumnName}] {DataTypeName.ToUpperInvariant()}{(AllowDbNull ? "" : " NOT NULL")}, -- {DataType.Name}";
        }
    }
}
