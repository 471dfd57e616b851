/*
 * Extends a query column with the name of what it references and a filter for that reference.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryReferenceColumn : DataQueryColumn
    {
        public DataQueryReferenceColumn()
        { }

        /// <summary>
        /// The base copy runs first. The reference fields are copied only when queryColumn is
        /// itself a reference column; otherwise they stay null.
        /// </summary>
        public DataQueryReferenceColumn(DataQueryColumn queryColumn) : base(queryColumn)
        {
            var refColum = queryColumn as DataQueryReferenceColumn;
            if (refColum == null)
                return;

            this.ReferenceTo = refColum.ReferenceTo;
            this.ReferenceFilter = refColum.ReferenceFilter;
        }

        public string ReferenceTo { get; set; }
        public string ReferenceFilter { get; set; }
    }
}
