/*
 * Pairs a DataTable result or an exception with the SQL text that produced it. Every constructor
 * that takes data also fills SingleResult, so a one-cell query exposes its scalar directly.
 */
using System;
using System.Data;

namespace Valnonex.CUSTUtility.Core
{
    public class SqlResult : GenericResult<DataTable>
    {
        public string Sql;
        public object SingleResult;

        public SqlResult(Exception x, string message = null) : base(x, message) { }

        public SqlResult(string sql, Exception x, string message = null) : base(x, message)
        {
            Sql = sql;
        }

        public SqlResult(DataTable data, string message = null) : base(data, message)
        {
            AssignSingleResult();
        }

        public SqlResult(string sql, DataTable data, string message = null) : base(data, message)
        {
            Sql = sql;
            AssignSingleResult();
        }

        public SqlResult(bool ok, DataTable data, string message = null) : base(ok, data, message)
        {
            AssignSingleResult();
        }

        public SqlResult(bool ok, string sql, DataTable data, string message = null) : base(ok, data, message)
        {
            Sql = sql;
            AssignSingleResult();
        }


        public void AssignSingleResult()
        {
            // Only a 1×1 table qualifies. For example, SELECT COUNT(*) yields one row with one
            // column, and SingleResult holds that count. For any other shape, SingleResult is left
            // untouched.
            if (Data != null && Data.Rows.Count == 1)
            {
                var row = Data.Rows[0];
                if (row.ItemArray.Length == 1)
                    SingleResult = row.ItemArray[0];
            }
        }
    }
}
