/*
 * Carries the parameters for exporting the fragment rows of a data query: keyword and active
 * filter, the object, the client time offset, columns and sort order as strings, and the widget
 * and source ids.
 */
using Valnonex.Pandora.Contracts.DataQuery;
using System;

namespace Valnonex.Pandora.Contracts.ExportEntity
{
    public class ExportFragmentsRequest
    {
        public Guid DataQueryId { get; set; }
        public string Keyword { get; set; }
        public QueryFilterGroup ActiveFilter { get; set; }
        public Guid ObjectId { get; set; }
        public int? ClientTimeOffset { get; set; }
        public string Columns { get; set; }
        public string OrderBy { get; set; }
        public Guid WidgetId { get; set; }
        public Guid SourceId { get; set; }
    }
}
