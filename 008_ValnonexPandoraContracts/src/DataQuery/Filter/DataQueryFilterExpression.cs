using System;
using Valnonex.Pandora.Contracts.ContentWidget.Template;

namespace Valnonex.Pandora.Contracts.DataQuery.Filter
{
    /// <summary>
    /// Reference to a saved filter plus the runtime parameter values filled from the view.
    /// </summary>
    public class DataQueryFilterExpression
    {
        /// <summary>
        ///     Id of the saved filter.
        /// </summary>
        public Guid Id { get; set; } = Guid.Empty;
        /// <summary>
        ///     Path to the view which contains the editor for filters.
        /// </summary>
        public ContentWidgetViewControlPath Path { get; set; }
        /// <summary>
        ///     Filters that are configured in the view. Each of these filters has its own underlying expression
        ///     which can be set in configuration expert. The filter may have parameters that are populated during runtime,
        ///     depending on user input in the view.
        /// </summary>
        public QueryFilterParameter[] Params { get; set; } = Array.Empty<QueryFilterParameter>();
    }
}
