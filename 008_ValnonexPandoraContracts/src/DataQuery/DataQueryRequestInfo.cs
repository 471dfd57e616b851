using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// Parsed, typed form of a query request, with arrays instead of comma-separated strings and
    /// calendar field mappings.
    /// </summary>
    public class DataQueryRequestInfo
    {
        public int PageSize { get; set; }
        public int Page { get; set; }
        public bool TotalCounted { get; set; }
        public bool LoadCountForcibly { get; set; }
        /// <summary>
        /// Order of entries is the sort precedence.
        /// </summary>
        public Order[] OrderBy { get; set; }
        public Guid DataQueryId { get; set; }
        public Guid DatasetViewId { get; set; }
        public string Search { get; set; }
        public QueryFilterGroup CustomFilters { get; set; }
        public Guid[] Filters { get; set; }
        public string[] Columns { get; set; }
        public QueryFilterLogicalOperator? FiltersOperator { get; set; }
        public string FilterExpression { get; set; }
        public string FilterTemplate { get; set; }
        public string[] EntityTypes { get; set; }
        /// <summary>
        /// StartDate to StartDateField, below, are used together for calendar loading.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string SubjectField { get; set; }
        public string DescriptionField { get; set; }
        public string StartDateField { get; set; }
        public bool ShowDayView { get; set; }
        public bool ShowWeekView { get; set; }
        public bool ShowMonthView { get; set; }
        public bool GroupByExtraDimension { get; set; }
        public string EndDateField { get; set; }
        public string CalendarDefaultView { get; set; }
        public string ExtraDimensionImageColumn { get; set; }
        public string ItemColorColumn { get; set; }
        public string EventIsWholeDayColumn { get; set; }
        public string EventIsReadOnlyColumn { get; set; }
        public string EventIsBackgroundColumn { get; set; }
        public string ExtraDimensionRelationColumn { get; set; }
        /// <summary>
        /// When data should only be loaded from the archive and not from the "live" table.
        /// Data on the "live" table will not be queried and UDT filter will not be added. 
        /// </summary>
        public bool Archived { get; set; }
        public bool OptimizeForGrid { get; set; }
        /// <summary>Whether this query should only be performed if the user has sufficient permission (=> See all instances ACL for the user)</summary>
        public bool VisibleByCondition { get; set; }
        /// <summary>
        /// Optional saved-filter ids per colour, carried over from DataQueryRequest.
        /// </summary>
        public Guid? RedFilter { get; set; }
        public Guid? YellowFilter { get; set; }
        public Guid? GreenFilter { get; set; }
        public bool ForceConsiderParentFilters { get; set; }
    }
}
