/*
 * Declares filter retrieval for a widget and source id, plus a cache clear whose widget id is
 * optional.
 */
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget
{
    public interface IContentWidgetSourceFilterService
    {
        string GetOrAddFilter(WidgetCacheItem widgetItem, Guid sourceId);
        SourceFilter GetFilterTemplateDetails(ContentWidgetBase contentWidgetBase, Guid sourceId);
        void ClearFiltersCache(Guid? widgetId = null);
    }
}
