/*
 * Builds data query request info for a list widget, optionally narrowed by user filters, a schema
 * type or a structure node, and extends a filter string with a structure node.
 */
using Valnonex.Pandora.Contracts.DataQuery;
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IContentWidgetListService
    {
        DataQueryRequestInfo GetQueryInfo(Guid widgetId, DataQueryRequest dsRequest, QueryFilterGroup userFilters, string schemaTypeName = null, Guid? nodeId = null);
        DataQueryRequestInfo GetQueryInfo(Guid widgetId, DataQueryRequest dsRequest, Guid nodeId);
        string AppendStructureToFilter(string originalFilter, Guid widgetId, Guid? structureNodeId);
    }
}
