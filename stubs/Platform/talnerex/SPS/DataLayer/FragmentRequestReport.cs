// Stand-in for the application platform: a report over one class (an expression list, read like a fragment request).
using System;
using System.Data;

namespace talnerex.SPS.DataLayer
{
    public class FragmentRequestReport : FragmentRequestBase
    {
        public FragmentRequestReport(Guid classId, string columns)
            : base(classId, ColumnSelectOption.Specified, columns)
        {
        }

        public FragmentRequestReport(string className, string columns)
            : base(className, ColumnSelectOption.Specified, columns)
        {
        }

        /// <summary>Runs the report; returns the number of rows read.</summary>
        public new int Load()
        {
            base.Load();
            return DataSet.Tables[0].Rows.Count;
        }

        /// <summary>Rows of a class: the expressions where the condition holds.</summary>
        public static new DataTable SimpleLoad(Guid classId, string columns, string where = null)
        {
            var request = new FragmentRequestReport(classId, columns) { Where = where };
            request.Load();
            return request.DataSet.Tables[0];
        }
    }
}
