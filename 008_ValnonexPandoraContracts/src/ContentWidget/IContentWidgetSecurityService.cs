/*
 * Declares the data reads that widgets use. It fetches data query results by widget, source, query
 * id or node; counts and grouped results; paged data definition source rows; relation data; entity
 * fragments and trees; fragment lists and relation items; and SQL column loading. Its exports each
 * take the caller's user agent.
 */
using Valnonex.Pandora.Contracts.Entity;
using System;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.DataQuery;

namespace Valnonex.Pandora.Contracts.ContentWidget
{
    public interface IContentWidgetSecurityService
    {
        /// <summary>
        /// GetDataQueryData has three overloads. They are keyed by widget and source, by query id
        /// alone, or by widget with a nullable node id. Only the query id form defaults
        /// customFilters to null.
        /// </summary>
        DataQueryRequestResult GetDataQueryData(Guid widgetId, Guid sourceId, DataQueryRequest dqRequest, QueryFilterGroup customFilters);

        DataQueryRequestResult GetDataQueryData(Guid dataQueryId, DataQueryRequest dqRequest, QueryFilterGroup customFilters = null);

        /// <summary>
        /// page and pageSize are nullable, and the total row count comes back through the out
        /// parameter next to the returned rows.
        /// </summary>
        MinimalEntity GetDataDefinitionSourceData(Guid widgetId, string filter, string alias, string orderBy, int? page, int? pageSize, out int totalCount);

        DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo);

        int GetDataCountForRelation(DataQueryRelationInfo relationInfo);

        EntityFragmentResult GetEntityFragments(EntityFragmentRequest request);

        IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData);

        DataQueryRequestResult GetDataQueryData(Guid widgetId, DataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId);

        int GetDataQueryDataCount(Guid widgetId, DataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId = null);

        DataQueryGroupResult[] GetDataQueryGroupData(Guid widgetId, GroupDataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId = null);

        JsonDataTable GetFragmentsList(string ddName, Generic.FragmentListRequest request);

        JsonDataTable GetRelationItems(string ddName, Guid fragmentId, string relationName, Generic.FragmentListRequest request);

        IEnumerable<DataQueryColumn> LoadSqlQueryColumns(string sqlQuery);

        ExportResult Export(ExportData exportData, string userAgent);

        ExportResult ExportObjectRelations(DataQueryRelationInfo relationInfo, string userAgent);

        ExportResult ExportObjectFragments(ExportEntity.ExportFragmentsRequest request, string userAgent);
    }
}
