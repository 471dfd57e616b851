// Stand-in for the application platform: a request for the fragments (rows) of one class.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// Reads the rows of one class: <c>SELECT columns FROM class WHERE Where ORDER BY (extension)</c>,
    /// translated by <see cref="Asql"/>. The result is <see cref="DataSet"/>.Tables[0], named after the class.
    /// </summary>
    public class FragmentRequestBase
    {
        private readonly List<FragmentRequestExtension> _extensions = new List<FragmentRequestExtension>();

        public FragmentRequestBase(string className, ColumnSelectOption columnSelectOption)
            : this(className, columnSelectOption, null)
        {
        }

        public FragmentRequestBase(string className, ColumnSelectOption columnSelectOption, string columns)
        {
            ClassName = className ?? throw new ArgumentNullException(nameof(className));
            ColumnSelectOption = columnSelectOption;
            Columns = columns;
            AsqlParameters = new AsqlParameterCollection();
        }

        /// <summary>A page of rows (pageSize 0: all) ordered by the (column, direction) pairs given.</summary>
        public FragmentRequestBase(string className, ColumnSelectOption columnSelectOption, string columns, int pageIndex, int pageSize, string[] orderBy)
            : this(className, columnSelectOption, columns)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            if (orderBy != null && orderBy.Length > 0)
                OrderBy = string.Join(", ", Enumerable.Range(0, (orderBy.Length + 1) / 2).Select(i => orderBy[2 * i] + (2 * i + 1 < orderBy.Length ? " " + orderBy[2 * i + 1] : "")));
        }

        public FragmentRequestBase(Guid classId, ColumnSelectOption columnSelectOption)
            : this(classId, columnSelectOption, null)
        {
        }

        public FragmentRequestBase(Guid classId, ColumnSelectOption columnSelectOption, string columns)
            : this(SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class ID " + classId, nameof(classId)), columnSelectOption, columns)
        {
        }

        /// <summary>At most <paramref name="count"/> rows from row <paramref name="start"/> (count 0: all), ordered by the (column, direction) pairs given.</summary>
        public FragmentRequestBase(Guid classId, ColumnSelectOption columnSelectOption, string columns, int count, int start, string[] orderBy)
            : this(classId, columnSelectOption, columns)
        {
            AddExtension(new FragmentRequestExtensionOrdered(count, start, orderBy));
        }

        public string ClassName { get; }
        public Guid ClassID => SPSDataEngineSchemaReader.ClassGetIDFromName(ClassName);
        public ColumnSelectOption ColumnSelectOption { get; set; }
        public string Columns { get; set; }
        public string Where { get; set; }
        public string OrderBy { get; set; }
        /// <summary>At most this many rows (0: all).</summary>
        public int TopClause { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public bool AllowDistinct { get; set; }
        public bool SuppressSecurityColumns { get; set; }
        public bool SuppressTypeIDHelperColumn { get; set; }
        public AsqlParameterCollection AsqlParameters { get; }
        /// <summary>Row security of the request (the stand-in has no row security, so it changes nothing).</summary>
        public Security.IsSecured IsSecured { get; set; }
        /// <summary>Only fragments of objects of these types (null: any type).</summary>
        public Guid[] RestrictToTypeIds { get; set; }
        public DataSet DataSet { get; private set; }

        /// <summary>The name of the table of <see cref="DataSet"/> that holds the selected rows (the class name).</summary>
        public string SelectTableName => ClassName;

        /// <summary>Makes the request show the tables of an object it was loaded with (ObjectRequest).</summary>
        internal void AttachTo(DataSet objectDataSet) => DataSet = objectDataSet;

        public FragmentRequestExtension AddExtension(FragmentRequestExtension extension)
        {
            _extensions.Add(extension);
            return extension;
        }

        /// <summary>The SQL this request runs.</summary>
        public string ToSql()
        {
            string columns = Columns;
            if (string.IsNullOrWhiteSpace(columns))
                columns = (ColumnSelectOption & (ColumnSelectOption.All | ColumnSelectOption.AllSpecified)) != 0 || ColumnSelectOption == ColumnSelectOption.None ? "*" : "ID";
            if (columns.Trim() == "*") columns = null;
            if (WithTypeIdHelperColumn(columns)) columns += ", [Expression-ObjectID] AS [Expression-TypeID]";
            var ordered = _extensions.OfType<FragmentRequestExtensionOrdered>().ToList();
            string order = OrderBy;
            if (string.IsNullOrWhiteSpace(order) && ordered.Count > 0) order = string.Join(", ", ordered.Select(o => o.ToOrderExpression()).Where(s => s.Length > 0));
            int top = TopClause, skip = 0;
            var window = ordered.FirstOrDefault(o => o.Count > 0);
            if (window != null) { top = top > 0 ? Math.Min(top, window.Count) : window.Count; skip = window.Start; }
            if (PageSize > 0) { top = PageSize; skip = PageSize * Math.Max(0, PageIndex); }
            string where = Where;
            if (RestrictToTypeIds != null)
            {
                string types = string.Join(" OR ", RestrictToTypeIds.Select(SPSDataEngineSchemaReader.TypeGetNameFromID).Where(n => n != null).Select(n => "UsedInType" + n + " IS NOT NULL"));
                types = types.Length == 0 ? "1 = 0" : "(" + types + ")";
                where = string.IsNullOrWhiteSpace(where) ? types : "(" + where + ") AND " + types;
            }
            return Asql.Select(ClassName, columns, where, order, top, AllowDistinct, skip);
        }

        /// <summary>
        /// The data engine adds each row's object type (column Expression-TypeID) to a request of chosen columns,
        /// unless suppressed; classes without objects (relation tables) have none.
        /// </summary>
        private bool WithTypeIdHelperColumn(string columns) =>
            !SuppressTypeIDHelperColumn && !string.IsNullOrWhiteSpace(columns) && columns.Trim() != "*"
            && columns.IndexOf("Expression-TypeID", StringComparison.OrdinalIgnoreCase) < 0
            && ClassName != null && SqlDb.Columns(ClassName).Contains("Expression-ObjectID");

        /// <summary>Runs the request; the rows are in DataSet.Tables[0].</summary>
        public virtual void Load()
        {
            DataTable table = SqlDb.Query(ToSql(), AsqlParameters);
            table.TableName = ClassName;
            if (table.Columns.Contains("Expression-TypeID") && WithTypeIdHelperColumn(Columns))
                ObjectTypes.Fill(table, "Expression-TypeID");
            // the fragment ID keys the rows, as the data engine's tables do
            if (table.Columns.Contains("ID") && table.Columns["ID"].DataType == typeof(Guid) && !table.Rows.Cast<DataRow>().Any(r => r.IsNull("ID"))
                && table.Rows.Cast<DataRow>().Select(r => r["ID"]).Distinct().Count() == table.Rows.Count)
                table.PrimaryKey = new[] { table.Columns["ID"] };
            var set = new DataSet();
            set.Tables.Add(table);
            DataSet = set;
        }

        /// <summary>Rows of a class: the columns (ASQL) where the condition holds.</summary>
        public static DataTable SimpleLoad(Guid classId, string columns, string where = null)
        {
            var request = new FragmentRequestBase(classId, ColumnSelectOption.Specified, columns) { Where = where };
            request.Load();
            return request.DataSet.Tables[0];
        }

        public static DataTable SimpleLoad(Guid classId, string columns, string where, string orderBy)
        {
            var request = new FragmentRequestBase(classId, ColumnSelectOption.Specified, columns) { Where = where, OrderBy = orderBy };
            request.Load();
            return request.DataSet.Tables[0];
        }

        public static DataTable SimpleLoad(string className, string columns, string where = null)
        {
            var request = new FragmentRequestBase(className, ColumnSelectOption.Specified, columns) { Where = where };
            request.Load();
            return request.DataSet.Tables[0];
        }

        public static DataTable BasicLoad(Guid classId, string columns, string where = null) => SimpleLoad(classId, columns, where);

        /// <summary>
        /// Loads rows ordered by the (column, direction) pairs of order; top rows when top &gt; 0 (after skipping skip rows).
        /// The fragment's ID is always among the columns.
        /// </summary>
        public static DataTable BasicLoad(Guid classId, string columns, string where, int top, int skip, string[] order, string groupBy)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(columns ?? "", @"(^|,)\s*(base\.)?\[?ID\]?\s*(,|$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                columns = "ID, " + columns;
            string orderBy = null;
            if (order != null)
                for (int i = 0; i + 1 < order.Length; i += 2) orderBy = (orderBy == null ? "" : orderBy + ", ") + order[i] + " " + order[i + 1];
            DataTable table = SimpleLoad(classId, columns, where, orderBy);
            if (top <= 0 && skip <= 0) return table;
            DataTable page = table.Clone();
            foreach (DataRow row in System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(table.Rows.Cast<DataRow>(), skip), top > 0 ? top : int.MaxValue)) page.ImportRow(row);
            return page;
        }
    }
}
