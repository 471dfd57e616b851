/*
 * Wraps a DataRow so that serialization writes it as name/value pairs, one per column, leaving out
 * columns whose names start with certain prefixes. The internal constructor works the other way
 * and builds a new single-row table from such pairs.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;


namespace Valnonex.Pandora.Contracts.Generic
{
    [Serializable]
    public class JsonDataRow : ISerializable
    {

        public DataRow Row;

        public JsonDataRow(DataRow row )
        {
            Row = row ?? throw new ArgumentNullException(nameof(row));
        }

        internal JsonDataRow(SerializationInfo info, StreamingContext e)
        {
            var tbl = new DataTable();

            var values = new System.Collections.Generic.List<object>(info.MemberCount);
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var val = enumerator.Current;
                // Each entry becomes a column typed by its ObjectType, and values are collected in
                // the same order so that Rows.Add lines them up with the columns.
                tbl.Columns.Add(val.Name, val.ObjectType);
                values.Add(val.Value);
            }
            Row = tbl.Rows.Add(values.ToArray());

        }

        private static readonly string[] ExcludeFields =
            {"UsedInType", "Expression-ObjectID", "Expression-", "Base-ClassAccessControl"};

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (DataColumn col in Row.Table.Columns)
            {
                // This is a prefix match, so "Expression-" alone already skips any column that
                // "Expression-ObjectID" would.
                if (ExcludeFields.Any(col.ColumnName.StartsWith)) continue;
                // DBNull is written as a plain null so the output holds no DBNull objects.
                info.AddValue(col.ColumnName, Row[col] == DBNull.Value ? null : Row[col]);
            }
        }
    }
}
