/*
 * Per-object global search settings. The base holds query, widget, filter and structure-node ids
 * that GlobalSearchResult also inherits, and GlobalSearchParameters adds a sort-order string.
 */
using System;


namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class GlobalSearchParametersBase
    {
        public Guid DataQueryId { get; set; }
        public Guid WidgetId { get; set; }
        public ContentWidgetList ContentWidgetList { get; set; }
        public Guid[] Filters { get; set; }
        public Guid? StructureNodeId { get; set; }
    }

    public class GlobalSearchParameters : GlobalSearchParametersBase
    {
        public string OrderBy { get; set; }
    }
}
