/*
 * Declares the main data query contract. It fetches rows, counts, groups and aggregations by query
 * id or request info, and query definitions by id, class or name. It also covers relation data,
 * column loading, copy and create, global search, expression evaluation and cache upkeep, where
 * CachedDataQueryRemoved is a settable string callback.
 */
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public interface IDataQueryService
    {
        DataQueryRequestResult GetDataSlim(DataQueryRequestInfo requestInfo, DataQueryColumn[] columns);

        DataQueryRequestResult GetData(Guid dataQueryId, DataQueryRequest request);

        /// <summary>
        /// objectId defaults to default(Guid), which is Guid.Empty, and isForExport defaults to
        /// false.
        /// </summary>
        DataQueryRequestResult GetData(DataQueryRequestInfo requestInfo, Guid objectId = default(Guid), bool isForExport = false);

        DataQueryRequestResult GetData(Guid dataQueryId, DataQueryRequest request, Guid objectId, QueryFilterGroup customFilters = null, string filterTemplate = null);

        DataQueryGroupResult[] GetGroupData(Guid dataQueryId, GroupingRequestInfo groupingInfo);

        DataQueryGroupResult[] GetGroupData(DataQueryRequestInfo requestInfo, GroupingRequestInfo groupingInfo);

        TableInfo GetHelp(Guid dataQueryId);

        double[] GetDataAggregations(DataQueryRequestInfo queryInfo, AggregationOptions[] aggregations, string groupByColumn = null);

        int GetDataCount(DataQueryRequestInfo requestInfo, Guid objectId);

        int GetDataCount(Guid dataQueryId, DataQueryRequest request, Guid objectId = default(Guid));

        /// <summary>
        /// GetDataCount has three overloads: by request info with a required objectId, and by query
        /// id with or without user filters, where objectId defaults to Guid.Empty.
        /// </summary>
        int GetDataCount(Guid dataQueryId, DataQueryRequest request, QueryFilterGroup userFilters, Guid objectId = default(Guid));

        string GetColumnLocalizedTitle(Guid columnId, CultureInfo culture = null);

        /// <summary>
        /// The two Get overloads share the query id and entity types; one takes a nullable
        /// DeviceType, the other a user agent string. GetDeviceType also turns a user agent into a
        /// nullable DeviceType.
        /// </summary>
        DataQueryInfo Get(Guid dataQueryId, DeviceType? device, string entityTypes);

        DataQueryInfo Get(Guid dataQueryId, string userAgent, string entityTypes);

        DataQueryInfo GetByClassName(string className, string userAgent = null, string allowedTypes = null);

        DataQueryInfo[] GetAllByClassName(string className);

        IEnumerable<DataQueryInfo> GetAllByClassNameWithoutAudienceCheck(string className);
        
        DataQueryInfo GetByName(string name, string userAgent = null, string allowedTypes = null);

        void Validate(DbRecord dbRecord);

        DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo, string whereTemplate = null);

        /// <summary>
        /// Besides the result, this overload returns a nullable data query id through an out
        /// parameter; whereTemplate defaults to null in all three relation calls.
        /// </summary>
        DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo, out Guid? dataQueryId, string whereTemplate = null);

        int GetDataCountForRelation(DataQueryRelationInfo relationInfo, string whereTemplate = null);

        ObjectInfo Copy(Guid id, string name);

        /// <summary>
        /// ISqlDataQueryService.RemoveCacheItems takes an Action&lt;string&gt; of the same shape as
        /// this property.
        /// </summary>
        Action<string> CachedDataQueryRemoved { get; set; }

        DeviceType? GetDeviceType(string userAgent);

        void RemoveDataQueryFromCache(DataQueryInfo dataQueryInfo);

        /// <summary>
        /// LoadColumns takes either an operation id with an optional sub-collection or an entity
        /// class name.
        /// </summary>
        IEnumerable<DataQueryColumn> LoadColumns(Guid operationId, string subCollection = null);

        IEnumerable<DataQueryColumn> LoadColumns(string entityClassName);

        IEnumerable<DataQueryColumn> LoadSqlQueryColumns(string sqlQuery);

        /// <summary>
        /// Create takes a name with either a data definition string or a service id plus
        /// sub-collection, and returns ObjectInfo just as Copy does.
        /// </summary>
        ObjectInfo Create(string name, string dataDefinition);

        ObjectInfo Create(string name, Guid serviceId, string subCollection);

        string GetDataQueryFilterByEntityType(string dataEntityType, string entityName, Guid? serviceId);

        IEnumerable<GlobalSearchResult> GetGlobalSearchData(GlobalSearchRequestInfo globalSearchRequestInfo, string userAgent);

        string EvaluateExpression(string entityClass, string expression, Guid? operationId, bool isCondition, string placeholders = null);

        Expression.ExpressionResult[] ExecuteMultiFragmentExpressions(Expression.ExpressionRequest request);

        void ClearDataQueryCache();
    }
}
