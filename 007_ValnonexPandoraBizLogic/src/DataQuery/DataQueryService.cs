using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.DomainModel;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Data;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.Help;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Expression;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using Valnonex.ServiceRepository.Contracts.Settings;
using Valnonex.Services.Description.Contracts;
using talnerex.SPS.Config;
using talnerex.SPS.DataLayer;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using ObjectInfo = Valnonex.Pandora.Contracts.ObjectInfo;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    /// <summary>
    /// Bit values that are ORed into the Sys-Flags column, so one row can carry several colours; a
    /// row matching both the red and the green filter ends with 1 | 4 = 5.
    /// </summary>
    [Flags]
    enum QuickFilter
    {
        Red = 1,
        Yellow = 2,
        Green = 4,
    }

    public partial class DataQueryService : IDataQueryService
    {
        /// <summary>
        /// Process-wide map from a column id to the id of the data query owning it, filled lazily
        /// by GetColumnLocalizedTitle. This class only adds to it, so entries outlive cache
        /// removals and ClearDataQueryCache.
        /// </summary>
        private readonly static ConcurrentDictionary<Guid, Guid> DataQueryColumnsMap = new ConcurrentDictionary<Guid, Guid>();

        /// <summary>
        /// Static lock shared by all instances; it guards creating each cache item's
        /// LoadedSchemaLcid list and adding to it in AddDataQueryStringsFromSchema.
        /// </summary>
        private static readonly object LcidLock = new object();

        /// <summary>
        /// Localized text wrapped in single quotes so it works as a string literal expression. It
        /// is used as the display expression when no schema display expression is found.
        /// </summary>
        private readonly string _defaultDisplayExpression = "'"+ GRM.GetString(typeof(DataQueryService), "DisplayExpressionNotDefined")+"'";

        private readonly IDataQueryRepository _repository;
        private readonly IDataQueryRuntimeRepository _runtimeRepository;
        /// <summary>
        /// Holds cache items under the id string and under "name: " plus the lowercased name; its
        /// eviction callback forwards the key to CachedDataQueryRemoved.
        /// </summary>
        private readonly ICollectionCache<string, BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem> _dataQueryInfosCache;
        /// <summary>
        /// Maps a lowercased schema class name to the list of data query ids for that class, as
        /// returned by the repository.
        /// </summary>
        private readonly ICollectionCache<string, List<Guid>> _dataQueryByClassNameCache;
        private readonly ISqlDataQueryService _sqlDataQueryService;
        private readonly IDataQueryFilterService _dataQueryFilterService;
        private readonly IDependencyResolver _resolver;
        private readonly IContentWidgetListService _widgetListService;
        private readonly ISchemaService _schemaService;
        private readonly IServiceManager _serviceManager;
        private readonly IDbProvider _dbProvider;
        private readonly IAudienceManager _audienceManager;
        private readonly IGlobalConfiguration _globalConfiguration;
        private readonly IWorkspaceFilterService _workspaceFilterService;

        /// <summary>
        /// Matches a bare identifier, optionally in square brackets: group 1 holds the bracketed
        /// name and group 2 the plain one, so "[Status]" gives group 1 "Status" and "Status" gives
        /// group 2 "Status".
        /// </summary>
        private static readonly Regex RegSimpleExpression = new Regex(@"^\[(\w*)]$|^(\w*)$");
        /// <summary>
        /// Either a dotted path starting with T(Name) (groups 1 and 2) or with a plain identifier
        /// (group 3), or any text starting with "Subquery(" (group 4 captures the leading S). The
        /// match ignores case, so "t(" and "subquery(" also count.
        /// </summary>
        private static readonly Regex RegAsql = new Regex(@"^(?:(T)\((\w+)\)|(\w+))(?:\.\w+)+\w+$|^(S)ubquery\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        
        /// <summary>
        /// Supplies the interactive user's currency and the development and customization mode
        /// flags used when column read-only state is computed.
        /// </summary>
        internal IPandoraUserProfile UserProfile;

        /// <summary>
        /// Read from settings on every access, 60 seconds by default; passed as the command timeout
        /// when SQL text is checked on the server.
        /// </summary>
        private static int SqlDataQueryTimeout => Provider.Settings.GetInt("SQLDataQueryTimeoutSeconds", 60);
        /// <summary>
        /// Read from settings on every access, 10000 by default; it caps grid page sizes and also
        /// replaces a zero or negative page size.
        /// </summary>
        private static int MaxResponseRecords => Provider.Settings.GetInt("DataQueryMaxResponseRecords", 10000);

        /// <summary>
        /// Column expression treated as the entity type display column: it is left out of schema
        /// validation and typed String.
        /// </summary>
        private const string TypeDisplayValueColumnName = "$TypeDisplayString";
        /// <summary>
        /// Int column added to a result table to carry the QuickFilter bits of each row.
        /// </summary>
        private const string FlagsColumnName = "Sys-Flags";

        /// <summary>
        /// Called with a cache key whenever an entry leaves the info cache by eviction, and for
        /// every key tried in RemoveDataQueryFromCache.
        /// </summary>
        public Action<string> CachedDataQueryRemoved { get; set; }

        /// <summary>
        /// Maps stored sub-filter ids to their filter expression text; read by
        /// GetSubFilterExpression.
        /// </summary>
        private readonly IDataLayerSubFilterCache _filterCache;

        /// <summary>
        /// The database provider and the SQL query service are taken from the resolver rather than
        /// passed in; both caches are created by name from the cache provider.
        /// </summary>
        public DataQueryService(IDataQueryRepository repository,
            IDataQueryRuntimeRepository runtimeRepository,
            IPandoraUserProfile userProfile,
            ICacheProvider cacheProvider,
            ISchemaService schemaService,
            IServiceManager serviceManager,
            IDataQueryFilterService dataQueryFilterService,
            IDependencyResolver resolver,
            IContentWidgetListService widgetListService,
            IAudienceManager audienceManager,
            IGlobalConfiguration globalConfiguration,
            IDataLayerSubFilterCache filterCache,
            IWorkspaceFilterService workspaceFilterService)
        {
            _repository = repository;
            _schemaService = schemaService;
            _serviceManager = serviceManager;
            _dataQueryFilterService = dataQueryFilterService;
            _resolver = resolver;
            _widgetListService = widgetListService;
            _audienceManager = audienceManager;
            _globalConfiguration = globalConfiguration;
            _runtimeRepository = runtimeRepository;
            _dbProvider = resolver.Get<IDbProvider>();
            _sqlDataQueryService = resolver.Get<ISqlDataQueryService>();

            _dataQueryInfosCache = cacheProvider.Create<string, BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem>("DataQueryInfos");
            _dataQueryByClassNameCache = cacheProvider.Create<string, List<Guid>>("DataQueryByClassName");

            // Only the info cache gets this hook; removals from the by-class cache raise
            // CachedDataQueryRemoved only inside RemoveDataQueryFromCache.
            _dataQueryInfosCache.RemovedCallback = RemovedCallback;

            _filterCache = filterCache;
            _workspaceFilterService = workspaceFilterService;

            UserProfile = userProfile;
        }

        /// <summary>
        /// Empties both caches; DataQueryColumnsMap and the SQL query service's own cache are left
        /// as they are.
        /// </summary>
        public void ClearDataQueryCache()
        {
            _dataQueryInfosCache.Clear();
            _dataQueryByClassNameCache.Clear();
        }

        /// <summary>
        /// Columns are derived from the definition text before the record is written. The returned
        /// ObjectInfo uses the base record id as Id, the created record id as ObjectId, and the
        /// schema title of the base class as DisplayName.
        /// </summary>
        public ObjectInfo Create(string name, string dataDefinition)
        {
            var columns = LoadColumns(dataDefinition);
            var dq = _repository.Create(name, dataDefinition, columns);
            return new ObjectInfo { Id = dq.DataQueryBase.Id, EntityClassName = "PDRDataQueryClassBase", DisplayName = _schemaService.GetClassStucture("PDRDataQueryClassBase").Title, ObjectId = dq.Id };
        }

        public ObjectInfo Create(string name, Guid serviceId, string subCollection)
        {
            // Columns come from the operation's result type through LoadColumns(Guid, string), so
            // they already carry unique names, widths and alignments from SetColumnByType.
            var columns = LoadColumns(serviceId, subCollection);
            var dq = _repository.Create(name, serviceId, subCollection, columns);
            return new ObjectInfo { Id = dq.DataQueryBase.Id, EntityClassName = "PDRDataQueryClassBase", DisplayName = _schemaService.GetClassStucture("PDRDataQueryClassBase").Title, ObjectId = dq.Id };
        }

        public ObjectInfo Copy(Guid id, string name)
        {
            // The audience check runs before the name check, so a caller outside the audience gets
            // the audience failure even when the name is empty.
            this._audienceManager.EnsureHasAudience(id);
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            return _repository.Copy(id, name);
        }
        
        /// <summary>
        /// Builds a filter over data query records for one entity type. "ci" yields the entity's
        /// table names, so an entity with tables A and B gives "SchemaClassName in ('A', 'B')".
        /// "rest" yields an equality on Service. An unknown type, a missing name or id, or an
        /// unknown entity gives an empty string.
        /// </summary>
        public string GetDataQueryFilterByEntityType(string dataEntityType, string entityName, Guid? serviceId)
        {
            switch (dataEntityType)
            {
                case "ci":
                    if (!string.IsNullOrEmpty(entityName))
                    {
                        var entity = _schemaService.GetEntityStructure(entityName);
                        return entity == null
                            ? string.Empty
                            : "SchemaClassName in (" + string.Join(", ", entity.Tables.Select(s => "'" + s.Name + "'")) + ")";
                    }
                    break;

                case "rest":
                    if (serviceId.HasValue)
                    {
                        // The nullable Guid is formatted with the default "D" format.
                        return string.Format("Service = '{0}'", serviceId);
                    }
                    break;
            }

            return string.Empty;
        }

        private void RemovedCallback(string key, BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem removedItem)
        {
            // Only the key is passed on; the removed item is not.
            CachedDataQueryRemoved?.Invoke(key);
        }

        public DataQueryRequestResult GetData(Guid dataQueryId, DataQueryRequest request)
        {
            // Guid.Empty as object id means no restriction to one object and also asks for the
            // system columns.
            return GetData(dataQueryId, request, Guid.Empty);
        }

        public DataQueryRequestResult GetData(Guid dataQueryId, DataQueryRequest request, Guid objectId, QueryFilterGroup customFilters = null, string filterTemplate = null)
        {
            // The web request is mapped first, so filter ids, sort order and entity types are
            // parsed before the main overload runs.
            var requestInfo = PrepareRequestInfo(dataQueryId, request, customFilters, filterTemplate);
            return GetData(requestInfo, objectId);
        }


        /// <summary>
        /// Main grid read. Page size rules apply only when not exporting. After the audience check,
        /// service-based queries get an empty result here, queries with SQL text go to the SQL
        /// query service, and the rest run through the private data-definition path.
        /// </summary>
        public DataQueryRequestResult GetData(DataQueryRequestInfo requestInfo, Guid objectId = default(Guid), bool isForExport = false)
        {
            if (!isForExport)
            {
                // With the default cap of 10000, a page size of 20000 throws and a page size of 0
                // is rewritten to 10000; the rewrite changes the caller's requestInfo object.
                if (requestInfo.PageSize > MaxResponseRecords)
                {
                    throw new PandoraException($"Maximum allowed page size is {MaxResponseRecords}.");
                }
                if (requestInfo.PageSize <= 0)
                {
                    requestInfo.PageSize = MaxResponseRecords;
                }
            }

            _audienceManager.EnsureHasAudience(requestInfo.DataQueryId);

            var dataQueryCacheItem = GetFromCache(requestInfo.DataQueryId);
            var dq = dataQueryCacheItem.DataQuery;

            // A query with an operation id is served from a service, so this path returns an empty
            // result instead of querying the database.
            if (dq.Operation != Guid.Empty)
            {
                return new DataQueryRequestResult();
            }
            var sqlQuery = dq.SqlQuery;
            return string.IsNullOrEmpty(sqlQuery) ? GetData(requestInfo, dataQueryCacheItem, objectId) : _sqlDataQueryService.GetSqlQueryDataInternal(dataQueryCacheItem.DataQuery, dataQueryCacheItem.CacheInfo, requestInfo);
        }

        /// <summary>
        /// Runs a data-definition read with the caller's column set. The item is a new cache item
        /// built from the cached one, with its DataQuery given these columns and no primary filter.
        /// This entry makes no audience check, no page-size check and no object restriction.
        /// </summary>
        public DataQueryRequestResult GetDataSlim(DataQueryRequestInfo requestInfo, DataQueryColumn[] columns)
        {
            var dqc = new BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem(GetFromCache(requestInfo.DataQueryId))
            {
                DataQuery = {Columns = columns, PrimaryFilter = null }
            };
            return GetData(requestInfo, dqc);
        }

        /// <summary>
        /// Builds the column list, wraps the request, attaches filter groups and the object filter,
        /// and applies the primary filter plus the workspace filter. It then reads the data and
        /// marks quick-filter rows. The steps must stay in this order because ApplyQuickFiltersFlag
        /// needs both the result and the filled extended request.
        /// </summary>
        private DataQueryRequestResult GetData(DataQueryRequestInfo requestInfo, Pandora.BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem dataQueryCacheItem, Guid objectId = default(Guid))
        {
            var dq = dataQueryCacheItem.DataQuery;

            // System columns are added only when no object restriction is given. The schema class
            // is passed as the base class, so the display name expression is not wrapped in
            // T(...).
            var columns = GetColumnInfos(dataQueryCacheItem, true, objectId == Guid.Empty, requestInfo.EntityTypes, dq.SchemaClassName, null).ToArray();

            var extendedRequestInfo = ExtendRequestInfo(requestInfo, columns, null);

            // Quick-filter ids are loaded together with the request filters, so one call to the
            // filter service returns every group needed both for filtering and for flagging.
            var queryFilters = GetQueryFilters(requestInfo);
            extendedRequestInfo.AttachedFilterGroups = GetAttachedFilterGroups(queryFilters, requestInfo.Filters);

            extendedRequestInfo.OptimizeForGrid = true;

            // ExtendRequestInfo set AdditionalFilter to null; this sets it to the object
            // restriction, or leaves it null when the object id is empty.
            extendedRequestInfo.AdditionalFilter = GetAdditionalFilterExpression(objectId);
            extendedRequestInfo.PrimaryFilter = dq.PrimaryFilter;
            // The workspace filter is combined with the query's own primary filter, so it must be
            // applied after PrimaryFilter is set.
            extendedRequestInfo.PrimaryFilter = this._workspaceFilterService.AddWorkspaceFilter(extendedRequestInfo.PrimaryFilter, dq.SchemaClassName);

            var result = _runtimeRepository.GetData(dq.SchemaClassName, extendedRequestInfo);

            ApplyQuickFiltersFlag(dq.SchemaClassName, extendedRequestInfo, result, queryFilters);
            return result;
        }

        public QueryFilterGroup[] GetAttachedFilterGroups(Dictionary<Guid, QueryFilterGroup[]> queryFilters, Guid[] filters)
        {
            // Returns only the groups whose filter id was requested as a real filter, so
            // quick-filter-only ids add no restriction. For example, loaded ids {A, R} with
            // Filters [A] give only A's groups; a null map, null filters or an empty filter list
            // give an empty array.
            var attachedFilterGroups = queryFilters != null && filters != null && filters.Length > 0 ?
                queryFilters.Where(qf => filters.Contains(qf.Key)).SelectMany(qf => qf.Value).ToArray() : Array.Empty<QueryFilterGroup>();
            return attachedFilterGroups;
        }

        /// <summary>
        /// Collects the request filter ids and then the red, yellow and green ids. An id that is
        /// both a filter and a quick filter is passed twice. With no ids at all, the filter service
        /// is not called and an empty map is returned.
        /// </summary>
        public Dictionary<Guid, QueryFilterGroup[]> GetQueryFilters(DataQueryRequestInfo requestInfo)
        {
            var filterIds = new List<Guid>(requestInfo.Filters ?? Array.Empty<Guid>());
            if (requestInfo.RedFilter.HasValue) filterIds.Add(requestInfo.RedFilter.Value);
            if (requestInfo.YellowFilter.HasValue) filterIds.Add(requestInfo.YellowFilter.Value);
            if (requestInfo.GreenFilter.HasValue) filterIds.Add(requestInfo.GreenFilter.Value);

            return filterIds.Count == 0
                ? new Dictionary<Guid, QueryFilterGroup[]>()
                : _dataQueryFilterService.GetFilterQueryGroups(filterIds.ToArray(), requestInfo);
        }

        public void ApplyQuickFiltersFlag(string className, DataQueryRequestInfoEx requestInfo, DataQueryRequestResult result, Dictionary<Guid, QueryFilterGroup[]> queryFilters)
        {
            // No Sys-Flags column is added to an empty table, so callers must not expect that
            // column when there are no rows.
            if (result.Data.Rows.Count == 0)
            {
                // early exit if we don't have any row.
                return;
            }

            var tbl = result.Data;
            // New cells start as DBNull; ApplyQuickFilterFlag parses them with a default of 0
            // before ORing.
            tbl.Columns.Add(FlagsColumnName, typeof(int));

            // The colours are applied one after another onto the same column, so a row's bits
            // accumulate.
            ApplyQuickFilterFlag(className, requestInfo, result, requestInfo.RedFilter, QuickFilter.Red, queryFilters, tbl);
            ApplyQuickFilterFlag(className, requestInfo, result, requestInfo.YellowFilter, QuickFilter.Yellow, queryFilters, tbl);
            ApplyQuickFilterFlag(className, requestInfo, result, requestInfo.GreenFilter, QuickFilter.Green, queryFilters, tbl);
        }

        /// <summary>
        /// Marks the rows of the page that match one quick filter. If the filter was also a request
        /// filter, every returned row already matches. Otherwise its conditions are converted into
        /// a DataTable.Select expression and evaluated in memory. If that conversion fails, a
        /// second query limited to this page's ids finds the matches.
        /// </summary>
        private void ApplyQuickFilterFlag(string className, DataQueryRequestInfoEx requestInfo, DataQueryRequestResult result, Guid? filterId, QuickFilter flag, IReadOnlyDictionary<Guid, QueryFilterGroup[]> queryFilters, DataTable tbl)
        {
            if (!filterId.HasValue || !queryFilters.TryGetValue(filterId.Value, out QueryFilterGroup[] filterGroups))
            {
                // early exit if there's no quick filter.
                return;
            }

            IEnumerable<DataRow> queryResult;

            if (requestInfo.Filters?.Length > 0 && requestInfo.Filters.Contains(filterId.Value))
            {
                // quick filter is part of the filter request, we don't need to recalculate, return all
                queryResult = result.Data.AsEnumerable();
            }
            else
            {
                // ok, this is a QuickFilter only
                filterGroups.ToList().ForEach(g => CallConditionAction(g, c => c.DenyWildcard = true));

                // Groups are combined with And; a null result means at least one condition could
                // not be written as a DataTable filter.
                var sqlWhere = QueryFiltersToSqlWhere(requestInfo.QueryColumns, filterGroups, tbl, QueryFilterLogicalOperator.And);

                if (sqlWhere == null)
                {
                    // We can't mark the rows through the filters, for some reason a query filter couldn't be converted to a sql statement (such as PickupValueQueryFilter).
                    // In this case we have to run another query to find out which rows match the filters.

                    string dataIdWhere = AsqlHelper.BuildInCondition("ID", result.Data.AsEnumerable().Select(row => (Guid) row["ID"]));

                    // The contains check on the returned array is linear, so a page of n rows with
                    // m matches costs about n times m comparisons.
                    var matchedIds = _runtimeRepository.GetDataIds(className, requestInfo, filterGroups, dataIdWhere);
                    if (matchedIds.Length != 0)
                    {
                        // Apply the quick filter flag only to the matched rows.
                        queryResult = result.Data.AsEnumerable().Where(row => matchedIds.Contains((Guid) row["ID"]));
                    }
                    else
                    {
                        return; // early exit, no rows match the filter.
                    }
                }
                else
                {
                    // DataTable.Select evaluates the where text against the rows already in
                    // memory, with no extra database call.
                    queryResult = tbl.Select(sqlWhere);
                }
            }

            foreach (var dataRow in queryResult)
            {
                // DBNull or an unparsable value counts as 0; a row already flagged red (1) that
                // now matches yellow (2) ends with 3.
                dataRow[FlagsColumnName] = ConvertHelper.ParseInt(dataRow[FlagsColumnName], 0) | (int) flag;
            }
        }

        public DataQueryGroupResult[] GetGroupData(Guid dataQueryId, GroupingRequestInfo groupingInfo)
        {
            // Filter ids are joined with commas into the web request form and parsed back by
            // PrepareRequestInfo; paging, search and sort stay at their defaults.
            var filters = groupingInfo.Filters == null ? null : string.Join(",", groupingInfo.Filters);
            var requestInfo = PrepareRequestInfo(dataQueryId, new DataQueryRequest
            {
                filters = filters
            });

            return GetGroupData(requestInfo, groupingInfo);
        }

        /// <summary>
        /// Groups a data-definition query by one or more columns and returns a tree of groups with
        /// counts. It replaces the request's custom filters, search and, when a type id is given,
        /// its entity types with the grouping request's values.
        /// </summary>
        public DataQueryGroupResult[] GetGroupData(DataQueryRequestInfo requestInfo, GroupingRequestInfo groupingInfo)
        {
            _audienceManager.EnsureHasAudience(requestInfo.DataQueryId);

            // The check comes after the audience check, so an unauthorized caller gets the
            // audience failure first.
            if (groupingInfo.GroupByColumns == null) throw new ArgumentNullException(nameof(groupingInfo.GroupByColumns));

            var dataQueryCache = GetFromCache(requestInfo.DataQueryId);

            if (null == dataQueryCache.DataQuery.SchemaClassName)
            {
                throw new PandoraException("GroupingIsAllowedOnlyForDd", "Data Grouping is allowed only for Data Definitions");
            }

            // A list such as " A, ,B " becomes ["A", "B"]; blank entries are dropped.
            var groupByColumns = groupingInfo.GroupByColumns.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            // Non-empty custom filters are forced to And before they replace the request's own;
            // null or empty custom filters clear any custom filters the request already had.
            if (groupingInfo.CustomFilters?.IsEmpty == false) {
                groupingInfo.CustomFilters.LogicalOperator = QueryFilterLogicalOperator.And;
                requestInfo.CustomFilters = groupingInfo.CustomFilters;
            } else {
                requestInfo.CustomFilters = null;
            }
            requestInfo.Search = groupingInfo.SearchKeyword;
            if (groupingInfo.TypeId.HasValue) {
                // A type id replaces whatever entity types the request carried with that one type
                // name.
                requestInfo.EntityTypes = new[] { _schemaService.GetTypeNameById(groupingInfo.TypeId.Value)};
            }
            var entityTypes = requestInfo.EntityTypes;
            // No base class is passed, so the display name expression may be wrapped in T(...).
            var columns = GetColumnInfos(dataQueryCache, true, true, entityTypes, null, null).ToArray();
            // FindColumn throws on an unknown name, so the empty check below can only trigger when
            // the split list was empty, for example for "" or ",".
            var groupingColumns = groupByColumns.Select(g => FindColumn(dataQueryCache.DataQuery.Columns, g)).ToArray();

            if (groupingColumns.Length == 0)
            {
                throw new PandoraException("NoGroupingColumnsDefined", "No columns defined for data grouping");
            }

            var extendedRequestInfo = ExtendRequestInfo(requestInfo, columns);
            var queryFilters = GetQueryFilters(requestInfo);
            extendedRequestInfo.AttachedFilterGroups = GetAttachedFilterGroups(queryFilters, requestInfo.Filters);
            extendedRequestInfo.PrimaryFilter = dataQueryCache.DataQuery.PrimaryFilter;
            extendedRequestInfo.PrimaryFilter = this._workspaceFilterService.AddWorkspaceFilter(extendedRequestInfo.PrimaryFilter, dataQueryCache.DataQuery.SchemaClassName);

            // Aggregation, unique-by and sort columns are optional; each given name is matched
            // without regard to case and throws when absent.
            var aggregationColumn = string.IsNullOrEmpty(groupingInfo.AggregationColumnName) ? null : FindColumn(dataQueryCache.DataQuery.Columns, groupingInfo.AggregationColumnName);
            DataQueryColumn uniqueByColumn = null;
            if (!string.IsNullOrEmpty(groupingInfo.UniqueByName))
            {
                uniqueByColumn = FindColumn(dataQueryCache.DataQuery.Columns, groupingInfo.UniqueByName);
            }
            DataQueryColumn sortColumn = null;
            if (!string.IsNullOrEmpty(groupingInfo.SortingColumnName))
            {
                sortColumn = FindColumn(dataQueryCache.DataQuery.Columns, groupingInfo.SortingColumnName);
            }
            // The repository returns flat rows, one per combination of group values, each with its
            // aggregated value; the user's preferred currency code is passed along.
            List<DataGroupingResult> aggregateResult = _runtimeRepository.GetDataGroups(dataQueryCache.DataQuery.SchemaClassName, extendedRequestInfo, groupingColumns,
                aggregationColumn, groupingInfo.AggregationFunction, groupingInfo.TopGroups,
                PreferredCurrencyCode, uniqueByColumn, sortColumn);

            // The flat rows are folded into a nested tree starting at the first group column; a
            // sort column keeps the repository order at the top level.
            return GroupDataByColumnValue(aggregateResult, groupByColumns, groupingColumns, 0, sortColumn != null);
        }

        /// <summary>
        /// Projects the request into the extended type and sets its columns; AdditionalFilter is
        /// always overwritten, with null when no extra filter is given.
        /// </summary>
        private static DataQueryRequestInfoEx ExtendRequestInfo(DataQueryRequestInfo requestInfo, QueryColumn[] columns, string extraFilter = null)
        {
            var extendedRequestInfo = requestInfo.ProjectedAs<DataQueryRequestInfoEx>();
            extendedRequestInfo.QueryColumns = columns;
            extendedRequestInfo.AdditionalFilter = extraFilter;
            return extendedRequestInfo;
        }

        /// <summary>
        /// Groups the rows by the value pair of the column at index: Item1 is the value and Item2
        /// the display text. Each group's count is the sum of its aggregated values. Rows (A,X,2),
        /// (A,Y,3), (B,X,1) grouped by two columns give A with count 5 and subgroups X 2 and Y 3,
        /// and B with count 1 and subgroup X 1.
        /// </summary>
        private static DataQueryGroupResult[] GroupDataByColumnValue(IEnumerable<DataGroupingResult> groups, IReadOnlyList<string> groupByColumns, DataQueryColumn[] groupingColumns, int index, bool isSorted = false)
        {
            // Past the last group column the recursion stops, so the deepest groups get an empty
            // SubGroups array.
            if (index >= groupByColumns.Count) return Array.Empty<DataQueryGroupResult>();

            var columnName = groupByColumns[index];
            var isBooleanColumn = Array.Exists(groupingColumns, c => c.ValueType == ColumnType.Boolean && c.Name == columnName);

            var groupResults = groups.GroupBy(gr => gr.ColumnValues[columnName]).Select(gr => new DataQueryGroupResult
            {
                Column = columnName,
                Value = gr.Key.Item1,
                DisplayString = isBooleanColumn ? GRM.GetString(typeof(DataQueryService), (gr.Key.Item2 == "1" ? "True" : "False")) : gr.Key.Item2,
                Count = gr.Sum(g => g.AggregatedValue),
                SubGroups = GroupDataByColumnValue(gr, groupByColumns, groupingColumns, index + 1)
            });
            return isSorted ? groupResults.ToArray() : groupResults.OrderBy(gr => gr.DisplayString).ToArray();
        }

        /// <summary>
        /// Restricts rows to one object through its Expression-ObjectID attribute; an empty id
        /// means no restriction.
        /// </summary>
        private static string GetAdditionalFilterExpression(Guid objectId) => objectId == Guid.Empty ? null : string.Format("[Expression-ObjectID] = '{0}'", objectId);

        private static DataQueryRequestInfo PrepareRequestInfo(Guid dataQueryId, DataQueryRequest request, QueryFilterGroup customFilters = null, string filterTemplate = null)
        {
            // Maps the web request one to one. Entity types are split on commas, trimmed and
            // stripped of empty entries, so "A, B,," gives ["A", "B"] and null gives an empty
            // array.
            var requestInfo = new DataQueryRequestInfo
            {
                DataQueryId = dataQueryId,
                FiltersOperator = request.filtersOperator,
                OrderBy = request.GetOrderBy(),
                Search = request.search,
                Page = request.page,
                PageSize = request.pageSize,

                Filters = request.GetFilters(),
                RedFilter = request.redFilter,
                YellowFilter = request.yellowFilter,
                GreenFilter = request.greenFilter,

                CustomFilters = customFilters,
                FilterTemplate = filterTemplate,
                EntityTypes = request.EntityTypes?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray() ?? Array.Empty<string>()
            };
            return requestInfo;
        }

        public int GetDataCount(Guid dataQueryId, DataQueryRequest request, Guid objectId = default(Guid))
        {
            var requestInfo = PrepareRequestInfo(dataQueryId, request);
            return GetDataCount(requestInfo, objectId);
        }

        public int GetDataCount(Guid dataQueryId, DataQueryRequest request, QueryFilterGroup userFilters, Guid objectId = default(Guid))
        {
            var requestInfo = PrepareRequestInfo(dataQueryId, request, userFilters);
            return GetDataCount(requestInfo, objectId);
        }

        /// <summary>
        /// Returns -1 instead of a count when PrepareRequestInfo declines, which happens for
        /// service-based queries.
        /// </summary>
        public int GetDataCount(DataQueryRequestInfo requestInfo, Guid objectId)
        {
            var extendedRequest1 = PrepareRequestInfo(requestInfo, objectId);
            if (extendedRequest1 == null) return -1;
            return _runtimeRepository.GetDataCount(extendedRequest1.Value.className, extendedRequest1.Value.extendedRequestInfo);
        }

        public double[] GetDataAggregations(DataQueryRequestInfo queryInfo, AggregationOptions[] aggregations, string groupByColumn = null)
        {
            // Function names are checked without regard to case against count, sum, min, max and
            // avg before anything is loaded; any other name throws.
            if (Array.Exists(aggregations, a =>
            {
                switch (a.Function.ToLowerInvariant())
                {
                    case "count": case "sum": case "min": case "max": case "avg": return false;
                }
                return true;
            }))
            {
                throw new PandoraException("Invalid aggregation function");
            }

            var dataQueryCache = GetFromCache(queryInfo.DataQueryId);

            if (null == dataQueryCache.DataQuery.SchemaClassName)
            {
                throw new PandoraException("GroupingIsAllowedOnlyForDd", "Data Grouping is allowed only for Data Definitions");
            }

            // Adds a synthetic ID column so that "ID", and aggregations with no column, resolve.
            // If the query already has a column named ID, FindColumn returns that one first.
            var dqColumns = dataQueryCache.DataQuery.Columns.Concat(new[] {
                new DataQueryColumn{ Expression = "ID", Name = "ID" }
                }).ToArray();

            // Pairs each function with its resolved column; an entry with function "sum" and an
            // empty column resolves to ("sum", ID column).
            var aggrColumnsList = aggregations.Select(a => (a.Function, FindColumn(dqColumns, string.IsNullOrEmpty(a.Column) ? "ID" : a.Column))).ToArray();
            var extendedRequest = PrepareRequestInfo(queryInfo, Guid.Empty);

            DataQueryColumn groupByDQColumn = null;
            if (!string.IsNullOrEmpty(groupByColumn))
            {
                groupByDQColumn = FindColumn(dqColumns, groupByColumn);
            }

            // Returns an empty array when PrepareRequestInfo declines instead of calling the
            // repository.
            return extendedRequest == null ? Array.Empty<double>() :
                _runtimeRepository.GetAggregatedValues(extendedRequest.Value.className, extendedRequest.Value.extendedRequestInfo, aggrColumnsList, PreferredCurrencyCode, groupByDQColumn);
        }

        /// <summary>
        /// Uses the interactive user's currency when one is known, otherwise the global default
        /// currency code.
        /// </summary>
        private string PreferredCurrencyCode => UserProfile.GetInteractiveUserInfo()?.Currency ?? _globalConfiguration.General.DefaultCurrencyCode;

        /// <summary>
        /// Matches names without regard to case; a null name matches nothing, and a missing column
        /// throws with the requested name.
        /// </summary>
        private static DataQueryColumn FindColumn(DataQueryColumn[] columns, string name) => Array.Find(columns, c => name?.Equals(c.Name, StringComparison.OrdinalIgnoreCase) ?? false)
                                          ?? throw new PandoraException("DataQueryColumnMissing", "Column \"{0}\" was not found in DataQuery", name);

        /// <summary>
        /// Shared setup for count and aggregation requests. It checks the audience, declines
        /// service-based queries with null, and builds the columns and the object filter. Then it
        /// attaches filter groups and applies the primary and workspace filters. Unlike the grid
        /// path, it sets no OptimizeForGrid, passes no base class and applies no quick-filter
        /// flags.
        /// </summary>
        private (string className, DataQueryRequestInfoEx extendedRequestInfo)? PrepareRequestInfo(DataQueryRequestInfo requestInfo, Guid objectId)
        {
            _audienceManager.EnsureHasAudience(requestInfo.DataQueryId);

            var dataQueryCache = GetFromCache(requestInfo.DataQueryId);
            var dq = dataQueryCache.DataQuery;
            if (dq.Operation != Guid.Empty)
            {
                return null;
            }

            var columns = GetColumnInfos(dataQueryCache, true, objectId == Guid.Empty, requestInfo.EntityTypes).ToArray();
            var extendedRequestInfo = ExtendRequestInfo(requestInfo, columns, GetAdditionalFilterExpression(objectId));

            var queryFilters = GetQueryFilters(requestInfo);
            extendedRequestInfo.AttachedFilterGroups = GetAttachedFilterGroups(queryFilters, requestInfo.Filters);
            extendedRequestInfo.PrimaryFilter = dq.PrimaryFilter;
            extendedRequestInfo.PrimaryFilter = this._workspaceFilterService.AddWorkspaceFilter(extendedRequestInfo.PrimaryFilter, dq.SchemaClassName);

            return (dq.SchemaClassName, extendedRequestInfo);
        }

        /// <summary>
        /// Checks and normalizes a data query record before saving. The order matters: source
        /// fields are cleaned per type, names are derived from titles, duplicate expressions are
        /// rejected, and schema checks run for definitions. Then missing positions are assigned,
        /// names are checked, and duplicate names are renamed last.
        /// </summary>
        public void Validate(DbRecord dbRecord)
        {
            var dataQueryRecord = dbRecord as DataQueryRecord ?? throw new PandoraException("WrongDatabaseRecordType", "Wrong Database Record Type");

            // Each type clears the fields of the other two, so a saved record carries exactly one
            // source: schema class, operation or SQL text.
            switch (dataQueryRecord.DataQueryBase.ImplementationType)
            {
                case "d": // IsDataDefinition
                    if (string.IsNullOrEmpty(dataQueryRecord.DataQueryBase.SchemaClassName))
                    {
                        throw new PandoraException("SchemaClassNameIsEmpty", "Schema Class Name is empty");
                    }
                    dataQueryRecord.DataQueryBase.SqlQuery = null;
                    dataQueryRecord.DataQueryBase.Operation = Guid.Empty;
                    break;
                case "s": // IsOdData
                    if (dataQueryRecord.DataQueryBase.Operation == Guid.Empty)
                    {
                        throw new PandoraException("ServiceIsNotDefined", "Service is not defined");
                    }
                    dataQueryRecord.DataQueryBase.SqlQuery = null;
                    dataQueryRecord.DataQueryBase.SchemaClassName = null;
                    break;
                case "q": // IsSqlQuery
                    if (string.IsNullOrEmpty(dataQueryRecord.DataQueryBase.SqlQuery))
                    {
                        throw new PandoraException("SQLQueryIsNotDefined", "SQL Query is not defined");
                    }
                    dataQueryRecord.DataQueryBase.Operation = Guid.Empty;
                    dataQueryRecord.DataQueryBase.SchemaClassName = null;
                    // The SQL text is executed on the server inside a transaction that is rolled
                    // back, so the record is rejected when the query fails there.
                    ValidateSqlOnServer(dataQueryRecord.DataQueryBase.SqlQuery, "IncorrectSelectQuery", "Please, enter the correct select query! {0}");
                    break;
                default:
                    throw new PandoraException("ImplementationTypeIsNotRecognized", "Data Query implementation type is not recognized");
            }

            // Deleted columns are ignored by every check below; with no live columns there is
            // nothing more to validate.
            DataQueryColumnFragment[] columns = dataQueryRecord.Columns.Where(item => !item.IsDeleted).ToArray();
            if (!columns.Any()) return; //in this case no sense to check columns

            // position ends as the highest Position among live columns, so new positions at the
            // end of the method come after existing ones.
            int position = 0;
            int index = 0;
            foreach (var column in columns)
            {
                index++;
                if (column.Position > position)
                {
                    position = column.Position;
                }
                if (string.IsNullOrEmpty(column.Expression))
                {
                    throw new PandoraException("ColumnErrorFormat", "Column #{0} invalid. Expression is empty", index);
                }

                if (string.IsNullOrWhiteSpace(column.Name) && !string.IsNullOrWhiteSpace(column.Title))
                {
                    // A title such as "Due date (UTC)" gives the name "DuedateUTC": letters only,
                    // at most 16 of them.
                    column.Name = ConvertColumnTitleToName(column.Title);
                }
            }

            CheckDuplicateExpressions(columns);

            if (dataQueryRecord.DataQueryBase.ImplementationType == "d")
            {
                // Only data definitions are checked against the schema; that check may still fill
                // titles, title types and names.
                ValidateColumns(columns, dataQueryRecord);
            }

            index = 0;
            foreach (var column in columns)
            {
                index++;
                if (column.Position == 0)
                {
                    // Unpositioned columns are numbered after the highest existing position in
                    // steps of 10: with positions 5, 0, 0 the zeros become 15 and 25.
                    column.Position = position += 10;
                }
                if (string.IsNullOrWhiteSpace(column.Name))
                {
                    throw new PandoraException("EmptyTitleOrName", "Column #{0} invalid. For this column you must set name or title", index);
                }
                if (!Regex.IsMatch(column.Name, @"^[\w][\w\d_]*$", RegexOptions.None))
                {
                    throw new PandoraException("AliasIsNotValid", "Column #{0} invalid. Alias is not valid. Can contain only latin letters, digits and underscore, starts from letter", (index + 1));
                }
            }

            // Runs after every name is set, so names derived from titles or from the schema take
            // part in the duplicate check.
            UpdateDuplicatedColumnNames(columns);
        }

        /// <summary>
        /// Checks all expressions against the schema class in one call and maps each column back to
        /// its schema attribute through the alias. It then settles title types, titles and names
        /// from that attribute.
        /// </summary>
        private void ValidateColumns(DataQueryColumnFragment[] columns, DataQueryRecord queryRecord)
        {
            // Expressions "Name", "$TypeDisplayString" and "Owner.Name" become "Name AS [T_0],
            // Owner.Name AS [T_1]"; the type display column gets no alias, so aliases count only
            // the columns sent.
            var expression = string.Join(", ", columns.Where(clm => !IsTypeDisplayColumn(clm.Expression)).Select((column, i) => $"{column.Expression} AS [T_{i}]"));
            var validationResult = _schemaService.ValidateColumns(queryRecord.DataQueryBase.SchemaClassName, expression);

            if (!validationResult.IsValid)
            {
                if (!string.IsNullOrEmpty(validationResult.ErrorMessage))
                {
                    // The schema's message is wrapped as an inner exception; otherwise a generic
                    // invalid-expression error is thrown.
                    throw new PandoraException(new Exception(validationResult.ErrorMessage));
                }
                throw new PandoraException("ExpressionIsNotValid", "Expression is not valid");
            }

            int idx = 0;
            foreach (var column in columns)
            {
                string schemaColumnName = null;
                if (!IsTypeDisplayColumn(column.Expression))
                {
                    // idx follows the same skipping as the aliases above, so column k sent to the
                    // schema is read back as T_k; First throws if the result lacks that alias.
                    schemaColumnName = validationResult.Columns.First(c => c.ColumnName == "T_" + idx).AttributeName;
                    idx++;
                }
                switch (column.TitleType)
                {
                    // An empty manual title falls back to the schema title when the expression
                    // maps to an attribute, then to the column name; with neither, saving fails.
                    case DataQueryColumnTitleType.SpecifiedManually:
                        if (string.IsNullOrWhiteSpace(column.Title))
                        {
                            if (schemaColumnName != null)
                            {
                                column.TitleType = DataQueryColumnTitleType.SchemaTitle;
                            }
                            else if (!string.IsNullOrEmpty(column.Name))
                            {
                                column.Title = column.Name;
                            }
                            else
                            {
                                throw new PandoraException("TitleNotSpecified", "Title not specified");
                            }
                        }
                        break;

                    case DataQueryColumnTitleType.SchemaTitle:
                        // A schema title needs an attribute behind the expression, so the type
                        // display column and computed expressions cannot use it.
                        if (schemaColumnName == null)
                        {
                            throw new PandoraException("ExpressionDoesNotRetrieveTitle", "The given Expression does not allow to retrieve Title for column `{0}`", column.Name);
                        }
                        break;
                }

                // A column still without a name takes the schema attribute's name.
                if (string.IsNullOrWhiteSpace(column.Name) && !string.IsNullOrEmpty(schemaColumnName))
                {
                    column.Name = schemaColumnName;
                }
            }
        }

        /// <summary>
        /// Rejects the first expression text used by more than one column when at least one of
        /// those columns has an empty Id. Repeats among columns that all carry ids pass. The
        /// comparison is exact and case-sensitive.
        /// </summary>
        private static void CheckDuplicateExpressions(IEnumerable<DataQueryColumnFragment> columns)
        {
            string duplicatedExpression = columns
                .Select(item => new { item.Expression, item.Id })
                .GroupBy(item => item.Expression)
                .Where(group => group.Count() > 1 && group.Any(item => item.Id == Guid.Empty)) //security issue - client can send id and will skip column expression validation  
                .Select(item => item.Key)
                .FirstOrDefault();
            if (!string.IsNullOrEmpty(duplicatedExpression))
            {
                throw new PandoraException("DuplicateExpression", "Duplicated Column Expression `{0}`", duplicatedExpression);
            }
        }


        /// <summary>
        /// Renames duplicate names, compared without regard to case: the first keeps its name and
        /// later ones get 2, 3 and so on, so Name, name, NAME become Name, name2, NAME3.
        /// </summary>
        private static void UpdateDuplicatedColumnNames(DataQueryColumnFragment[] columns)
        {
            var notUniqueColumnNames = columns
                .Select(item => item.Name.ToLower())
                .GroupBy(item => item)
                .Where(group => group.Count() > 1)
                .Select(item => item.Key);

            foreach (var notUniqueName in notUniqueColumnNames)
            {
                int index = 1;
                foreach (var column in columns.Where(col => string.Compare(col.Name, notUniqueName, StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    if (index == 1) //first column will have name as defined 
                    {
                        index++;
                        continue;
                    }
                    column.Name = $"{column.Name}{index++}";
                }
            }
        }

        /// <summary>
        /// Checks that SQL text is a read-only query that runs. Texts containing a data-changing or
        /// schema-changing keyword are refused at once. Otherwise the text runs under a savepoint
        /// that is rolled back, and any error message from the database or from the call is thrown
        /// with the given key and template.
        /// </summary>
        public void ValidateSqlOnServer(string sqlText, string errorKey, string errorMessageTemplate)
        {
            var errors = new List<string>();
            // Keywords count only as whole words, ignoring case: "Last_Update" or "UPDATED" do not
            // match because underscore and letters are word characters.
            if (Regex.IsMatch(sqlText, @"\b(UPDATE|INSERT|DELETE|CREATE|ALTER|DROP|EXEC|COMMIT|ROLLBACK)\b", RegexOptions.IgnoreCase))
            {
                throw new PandoraException(false, errorKey, errorMessageTemplate, GRM.GetString(typeof(DataQueryService), "OnlySelectQueryIsAllowedInThisField"));
            }
            try
            {
                // Single quotes are doubled so the text fits in a T-SQL string literal. The batch
                // uses @LCID_long, @LCID_short and @CurrentUserId without declaring them, so
                // GetSqlQueryData has to supply them. A run longer than 10000 ms raises an error.
                // A doomed transaction (xact_state -1) is rolled back fully; otherwise the work is
                // undone to the savepoint and the empty outer transaction is committed.
                var wrapQueryToIteration =
                    $@"
declare @SqlText nvarchar(max) = '{sqlText.Replace("'", "''")}';
begin tran
save tran SqlTextCheck
begin try
	declare @start_time datetime = GetDate()
	exec sp_ExecuteSQL @SqlText, N'@LCID_long int, @LCID_short int, @CurrentUserId UniqueIdentifier', @LCID_long = @LCID_long, @LCID_short = @LCID_short, @CurrentUserId = @CurrentUserId
	if(DateDiff(ms, @start_time, GetDate()) > 10000)
	begin
		raiserror('The time limit is exceeded', 16, 1);
	end
end try
begin catch
	select error_line() AS ErrorLine ,error_message() AS ErrorMessage, error_severity() AS ErrorSeverity, error_number() AS ErrorNumber, error_state() AS ErrorState, error_procedure() AS ErrorProcedure
end catch
if xact_state() = -1
	rollback tran
else
begin
	rollback tran SqlTextCheck
	commit tran
end";
                var dataQueryResult = _repository.GetSqlQueryData(wrapQueryToIteration, SqlDataQueryTimeout);

                // Rows are read only when the call reports a positive count; a successful query
                // whose result has no ErrorMessage column adds no errors.
                if (dataQueryResult.TotalCount > 0)
                {
                    var queryResult = dataQueryResult.Data;

                    if (queryResult.Columns.Contains("ErrorMessage"))
                    {
                        errors = queryResult.AsEnumerable().Select(s => ConvertHelper.ParseString(s["ErrorMessage"])).ToList();
                    }
                }
            }
            catch (Exception e)
            {
                errors.Add(e.Message);
            }

            if (errors.Any())
            {
                // Messages are joined with no separator before being put into the template.
                var message = new StringBuilder();
                foreach (string errorMessage in errors)
                {
                    message.Append(errorMessage);
                }
                throw new PandoraException(false, errorKey, errorMessageTemplate, message.ToString());
            }
        }

        /// <summary>
        /// Keeps only letters, at most 16, so a title made only of digits and symbols gives an
        /// empty name, which Validate later rejects.
        /// </summary>
        public static string ConvertColumnTitleToName(string title)
        {
            return new string(title.Where(char.IsLetter).Take(16).ToArray());
        }

        /// <summary>
        /// This method can be significantly simplified. 
        /// You can do all processing in SQL queries, without loading columns titles to C#.
        /// Also you don't need metadata from schema because if you already found some target column by name that you can be sure that it's reference column.
        /// The only think: aliasing table doesn't solving case when same tables used several times and joined by different columns. 
        /// </summary>
        private IEnumerable<QueryColumn> GetColumnInfos(BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem queryInfoCache, bool includeReferenceValue, bool includeSysEntity, string[] entityTypeNames = null, string baseClassName = null, DataQueryInfo queryInfo = null)
        {
            // A caller may pass an adjusted copy, such as GetHelp's localized and device-filtered
            // one; relation display expressions still come from the cache item.
            queryInfo = queryInfo ?? queryInfoCache.DataQuery;
            var schemaClassName = queryInfo.SchemaClassName;
            bool isDataDefinition = !string.IsNullOrEmpty(schemaClassName);

            var result = new List<QueryColumn>();

            // When none of the query's own columns is a keyword column, the Sys-DisplayName column
            // added later becomes the keyword column.
            var toAddSystemColumns = !Array.Exists(queryInfo.Columns, c => c.IsKeyword);

            // Keys are compared ignoring case under the current culture; a later column with a key
            // already present is dropped, so the query's own columns win over system ones. An own
            // column named "Id" suppresses the system Id column.
            void AddQueryColumn(QueryColumn column)
            {
                if (result.TrueForAll(col => !string.Equals(col.Key, column.Key, StringComparison.CurrentCultureIgnoreCase)))
                {
                    result.Add(column);
                }
            }

            foreach (var c in queryInfo.Columns)
            {
                var queryColumn = new QueryColumn
                {
                    Id = c.Id,
                    Key = c.Name,
                    Title = c.Title,
                    Type = c.ValueType,
                    Expression = c.Expression,
                    Keyword = c.IsKeyword,
                    IsInvisible = c.DisplayType == DataQueryColumnDisplayType.Invisible
                };

                AddQueryColumn(queryColumn);

                // A sorting expression adds a separate sort column whose key is the column key
                // plus the repository's order suffix.
                if (!string.IsNullOrEmpty(c.SortingExpression))
                {
                    var sortingQueryColumn = new QueryColumn
                    {
                        Id = Guid.NewGuid(),
                        Key = queryColumn.Key + _repository.OrderColumnSuffix,
                        Title = queryColumn.Title,
                        Type = ColumnType.DataGridSortService,
                        Expression = c.SortingExpression
                    };
                    AddQueryColumn(sortingQueryColumn);
                }

                // Only reference columns of data definitions with a known relation display
                // expression go further; everything else keeps the plain column.
                if (!isDataDefinition || !(c is DataQueryReferenceColumn referenceColumn) ||
                    referenceColumn.ReferenceTo == null ||
                    !queryInfoCache.RelationColumnsDisplayExpressions.TryGetValue(c.Id, out var referenceColumnDisplayExpr))
                {
                    continue;
                }

                if (referenceColumnDisplayExpr == null)
                    referenceColumnDisplayExpr = "Id";

                // QueryColumn is a class, since ReferenceColumn derives from it, so these changes
                // affect the column already added. Expression "Owner" with display "Name" becomes
                // "Owner[Name]" and is typed String.
                queryColumn.Type = ColumnType.String;
                queryColumn.Expression = c.Expression + "[" + referenceColumnDisplayExpr + "]";

                // The raw reference value is added under the relation suffix only when asked for,
                // keeping the original type and expression.
                if (!includeReferenceValue) continue;

                var queryReferenceColumn = new ReferenceColumn
                {
                    Id = Guid.NewGuid(),
                    Key = queryColumn.Key + _repository.RelationColumnSuffix,
                    Title = queryColumn.Title,
                    Type = c.ValueType,
                    Expression = c.Expression,
                    ReferenceTo = referenceColumn.ReferenceTo,
                    SchemaClassName = schemaClassName
                };

                AddQueryColumn(queryReferenceColumn);

                //Add some extra columns in case Reference column is Pickup                    
                if (referenceColumn.ValueType != ColumnType.Pickup) continue;

                var refPickupDataTable = PickupBroker.Instance.GetPickupDataTable(referenceColumn.ReferenceTo);
                //Image
                if (c.DisplayImage > 0)
                {
                    string imageExpression = null;
                    if (refPickupDataTable.Columns.Contains("Icon"))
                    {
                        imageExpression = "ISNULL(Icon, Image)";
                    }
                    else if (refPickupDataTable.Columns.Contains("Image"))
                    {
                        imageExpression = "Image";
                    }
                    if (!string.IsNullOrEmpty(imageExpression))
                    {
                        AddQueryColumn(new QueryColumn
                        {
                            Id = Guid.NewGuid(),
                            Key = queryColumn.Key + "_Image",
                            Type = ColumnType.String,
                            Expression = "(" + c.Expression + "[" + imageExpression + "])"
                        });
                    }
                }
                //Color
                if (refPickupDataTable.Columns.Contains("Color"))
                {
                    // A colour column needs both a Color column in the pickup table and a colour
                    // type on the query column.
                    if (c.ColorType != null)
                    {
                        AddQueryColumn(new QueryColumn
                        {
                            Id = Guid.NewGuid(),
                            Key = queryColumn.Key + "_Color",
                            Type = ColumnType.String,
                            Expression = "(" + c.Expression + "[Color])"
                        });
                    }
                }
            }

            // True only for a data definition with entity types, where the first type lists this
            // schema class as a one-to-many or many-to-many related class; later entity types are
            // not checked.
            bool hasFilters = isDataDefinition && entityTypeNames != null && entityTypeNames.Length > 0 &&
                              _schemaService.GetType(entityTypeNames[0]).RelatedClasses.Exists(f => 
                                  f.InternalName == schemaClassName && f.Cardinality is Cardinality.OneToMany or Cardinality.ManyToMany);

            //always add Id column for selection
            AddQueryColumn(new QueryColumn { Expression = "Id", Key = "Id", Type = ColumnType.Number });

            if (includeSysEntity)
            {
                //ObjectId
                if (isDataDefinition)
                {
                    // Uses Expression-ObjectId as the object id only when there are no type
                    // filters and the class has that attribute; otherwise Id.
                    AddQueryColumn(new QueryColumn
                    {
                        Expression = !hasFilters && _schemaService.ClassHasAttribute(schemaClassName, "Expression-ObjectId") ? "[Expression-ObjectId]" : "Id",
                        Key = "Sys-ObjectId",
                        Type = ColumnType.Number
                    });
                }

                string displayName = null;
                if (isDataDefinition)
                {
                    // With type filters, rows carry their class name as a string literal in
                    // Sys-Entity and the object id in Sys-ObjectId2, and the class display
                    // expression is used.
                    if (hasFilters)
                    {
                        displayName = _schemaService.GetClassDisplayExpression(schemaClassName);
                        AddQueryColumn(new QueryColumn
                        {
                            Expression = $"'{schemaClassName}'",
                            Key = "Sys-Entity",
                            Type = ColumnType.String
                        });
                        AddQueryColumn(new QueryColumn
                        {
                            Expression = "[Expression-ObjectId]",
                            Key = "Sys-ObjectId2",
                            Type = ColumnType.Number
                        });
                    }
                    else
                    {
                        displayName = _schemaService.GetEntityDisplayNameExpression(schemaClassName, entityTypeNames);
                    }

                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = null;
                    }
                    else
                    {
                        //common pickup or the same schema class
                        displayName = schemaClassName == baseClassName || _schemaService.GetClass(schemaClassName).IsPickup == true
                                                                                                           ? displayName
                                                                                                           : $"T({schemaClassName})[{displayName}]";
                    }
                }
                else
                {
                    // Non-definition queries use this fixed text as the display expression.
                    displayName = "oData query";
                }

                //if schema is not specified for Pickup Class we should use Pickup display expression
                AddQueryColumn(new QueryColumn
                {
                    Expression = (displayName ?? _defaultDisplayExpression),
                    Key = "Sys-DisplayName",
                    Type = ColumnType.String,
                    Keyword = toAddSystemColumns
                });

                // Sys-Name is added only when a name expression exists; non-definition queries use
                // a fixed text.
                string nameExpression = isDataDefinition ? _schemaService.GetEntityNameExpression(schemaClassName, entityTypeNames) : "oDataQuery";

                if (!string.IsNullOrEmpty(nameExpression))
                {
                    AddQueryColumn(new QueryColumn
                    {
                        Expression = nameExpression,
                        Key = "Sys-Name",
                        Type = ColumnType.String
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a cache item from the stored record in one of three ways. Service-based columns
        /// are typed from operation metadata, SQL columns from name mappings, and definition
        /// columns by schema validation. Definition items also get their schema localization loaded
        /// before being returned.
        /// </summary>
        private BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem GetFromRepository(Guid dataQueryId)
        {
            DataQueryRecord dataQueryRecord;
            // Both contexts are disposed when the block ends, so only the repository read runs
            // inside them.
            using (_resolver.Get<IBizLogicSecurityContext>())
            using (_resolver.Get<IInvariantCultureContext>())
            {
                dataQueryRecord = _repository.Get(dataQueryId);
            }

            var queryInfo = new DataQueryInfo
            {
                Id = dataQueryRecord.Id,
                SchemaClassName = dataQueryRecord.DataQueryBase.SchemaClassName,
                Priority = dataQueryRecord.DataQueryBase.Priority,
                PrimaryFilter = dataQueryRecord.DataQueryBase.PrimaryFilter,
                Operation = dataQueryRecord.DataQueryBase.Operation,
                SubCollection = dataQueryRecord.DataQueryBase.SubCollection,
                Name = dataQueryRecord.DataQueryBase.Name,
                IsDefault = dataQueryRecord.DataQueryBase.IsDefault,
                SqlQuery = dataQueryRecord.DataQueryBase.SqlQuery,
                Tag = dataQueryRecord.DataQueryBase.Tag
            };

            var dataQueryInfo = new BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem
            {
                DataQuery = queryInfo,
                CacheInfo = new DataQueryCacheInfo
                {
                    AllowCache = dataQueryRecord.DataQueryBase.AllowCache,
                    CacheInterval = dataQueryRecord.DataQueryBase.CacheInterval,
                    CultureSensitive = dataQueryRecord.DataQueryBase.CultureSensitive
                }
            };
            // Groups localization rows by owner column id; two rows for owner C with different
            // LCIDs give C mapped to an array of both values.
            if (dataQueryRecord.LocalizationStringTranslations != null)
                dataQueryInfo.TitleLocalization = dataQueryRecord.LocalizationStringTranslations.Rows
                    .Cast<DataRow>()
                    .GroupBy(row => (Guid)row["Owner"],
                        row => new[] {
                            new LocalizationStringValue { Lcid = (int)row["LCID"], Value = row["Title"].ToString() }
                        })
                    .ToDictionary(groups => groups.Key, groups => groups.SelectMany(group => group).ToArray());

            // The projected columns are changed below and become the query's column array.
            var referenceColumns = dataQueryRecord.Columns.ProjectedAs<DataQueryReferenceColumn>().ToArray();
            if (queryInfo.Operation != Guid.Empty)
            {
                // The service's operation list is replaced by this single operation on the object
                // returned by GetService.
                var listOperation = _serviceManager.GetOperation(queryInfo.Operation);
                queryInfo.Service = listOperation.ServiceId;

                queryInfo.ServiceInfo = _serviceManager.GetService(queryInfo.Service);
                queryInfo.ServiceInfo.Operations = new[] { listOperation };

                var dataType = ServiceUtils.GetMainObjectName(listOperation, queryInfo.SubCollection);
                var requestDataType = ServiceUtils.GetRequestMainObjectName(listOperation, queryInfo.SubCollection);

                // Select is lazy, so each column is typed and changed only when the ordering is
                // evaluated into the array below.
                var allColumns = referenceColumns.Select(column =>
                {
                    var expression = Regex.Replace(column.Expression, @"/\*.*?\*/", "", RegexOptions.Compiled | RegexOptions.Singleline).Trim();
                    var col = ServiceUtils.GetType(listOperation, dataType, expression);
                    // Falls back to the request type when the result type does not know the path
                    // or reports only a sort-service type.
                    if (col == null || col.Type == ColumnType.DataGridSortService)
                    {
                        col = ServiceUtils.GetRequestType(listOperation, requestDataType, expression);
                    }
                    // A missing name is made from the path with dots replaced, so "Customer.Name"
                    // becomes "Customer_Name"; a missing title copies the name.
                    column.Name = string.IsNullOrWhiteSpace(column.Name) ? expression.Replace('.', '_') : column.Name;
                    column.Title = string.IsNullOrEmpty(column.Title) ? column.Name : column.Title;
                    column.ValueType = col.Type.Equals(ColumnType.DataGridSortService) ? ColumnType.String : col.Type;
                    column.SearchValueType = column.ValueType;
                    column.IsArray = col.IsArray;

                    if (!string.IsNullOrEmpty(column.SearchExpression))
                    {
                        var searchCol = ServiceUtils.GetType(listOperation, dataType, column.SearchExpression);
                        if (searchCol == null || searchCol.Type == ColumnType.DataGridSortService)
                        {
                            searchCol = ServiceUtils.GetRequestType(listOperation, requestDataType, column.SearchExpression);
                        }
                        // A search expression that resolves only to a sort-service type leaves the
                        // search type null.
                        column.SearchValueType = searchCol.Type.Equals(ColumnType.DataGridSortService) ? (ColumnType?)null : searchCol.Type;
                    }
                    
                    var refSchema = col.ReferenceTo;
                    if (!string.IsNullOrEmpty(refSchema))
                    {
                        // A reference that is neither in the operation nor a schema class points
                        // to a service on the same web server as "service_" plus its id; otherwise
                        // the name is kept and the reference filter copied.
                        if (!ServiceUtils.ContainsType(listOperation, refSchema) && _schemaService.GetClassByName(refSchema) == null)
                        {
                            var serviceId = _serviceManager.GetServiceId(queryInfo.ServiceInfo.WebServer, refSchema);
                            column.ReferenceTo = "service_" + serviceId;
                        }
                        else
                        {
                            column.ReferenceTo = refSchema;
                            column.ReferenceFilter = col.ReferenceFilter;                            
                        }
                    }
                    column.TargetAttributePaths = ServiceUtils.GetTargetAttributePaths(listOperation, dataType, expression);
                    return column;
                });

                queryInfo.Columns = allColumns
                    .OrderBy(column => column.Position)
                    .ToArray();

                return dataQueryInfo;
            }

            if (!string.IsNullOrEmpty(queryInfo.SqlQuery))
            {
                // SQL columns are not validated; AdjustSqlColumn only turns well-known id column
                // names into references.
                queryInfo.Columns = referenceColumns
                    .Select(AdjustSqlColumn)
                    .OrderBy(column => column.Position)
                    .Cast<DataQueryColumn>()
                    .ToArray();
                return dataQueryInfo;
            }

            // A query with no columns skips the schema call and counts as valid.
            var validationResult = referenceColumns.Length == 0 ? new SchemaValidationResult
              {
                  IsValid = true
              } :
              this._schemaService.ValidateColumns(queryInfo.SchemaClassName,
                  string.Join(", ", referenceColumns.Where(clm => !IsTypeDisplayColumn(clm.Expression))
                      .Select((column, i) => $"{column.Expression} as [T_{i}]")));

            if (!validationResult.IsValid)
            {
                // The query's name is appended to the schema error message.
                throw new PandoraException(validationResult.ErrorMessage + " (Data Query: " + queryInfo.Name + ")");
            }

            // idx advances only for columns sent to the schema, keeping it in step with the T_n
            // aliases built above.
            int idx = 0;
            foreach (var column in referenceColumns)
            {
                if (IsTypeDisplayColumn(column.Expression))
                {
                    column.ValueType = ColumnType.String;
                    continue;
                }

                var columnName = $"T_{idx}";
                var c = Array.Find(validationResult.Columns, f => f.ColumnName == columnName);
               
                column.Class = c.ClassName;
                column.Attribute = c.AttributeName;
                column.ValueType = c.ValueType;
                column.TargetAttributePaths = GetTargetAttributePaths(column.Class, column.Expression);
                ++idx;
                // A relation sets the target class and stores its display expression under the
                // column id, which GetColumnInfos uses to show the display value; a repeated
                // column id makes Add throw.
                if (c.RelationClass != null)
                {
                    dataQueryInfo.RelationColumnsDisplayExpressions ??= new Dictionary<Guid, string>();
                    column.ReferenceTo = c.RelationClass.Name;
                    dataQueryInfo.RelationColumnsDisplayExpressions.Add(column.Id, c.RelationDisplayStringExpr);
                }

                // System columns are editable only in development mode; other columns are editable
                // in development or customization mode; everything else is read-only.
                column.ReadOnly = column.IsSystem && !UserProfile.IsDevelopmentMode ||
                                  !column.IsSystem && !UserProfile.IsDevelopmentMode && !UserProfile.IsCustomizationMode;
            }

            queryInfo.Columns = referenceColumns.Select(column => (DataQueryColumn)column)
                .OrderBy(column => column.Position)
                .ToArray();

            // Schema localization for the current culture is loaded before the item is cached.
            AddDataQueryStringsFromSchema(dataQueryInfo);

            return dataQueryInfo;
        }

        private static DataQueryReferenceColumn AdjustSqlColumn(DataQueryReferenceColumn column)
        {
            // Maps a target class to the base names under which an SQL column is taken as a
            // reference to that class.
            var mappings = new Dictionary<string, string[]> {
                {
                    "SPSCostCenterClassBase",
                    new[] {"CostCenter"}
                },
                {
                    "SPSOrgUnitClassBase",
                    new[] {"OU", "OrgUnit", "OrganizationalUnit"}
                },
                {
                    "SPSLocationClassBase",
                    new[] {"Location"}
                },
                {
                    "SPSUserClassBase",
                    new[] {"UserId", "User"}
                },
                {
                    "SPSSecurityClassRole",
                    new[] {"RoleId", "Role"}
                }
            };

            // Each base name also matches with an "id" or "_id" suffix, so "User" covers "User",
            // "Userid" and "User_id".
            static IEnumerable<string> SmartAlias(IEnumerable<string> source) =>
                source.SelectMany(n => new[] { n, n + "id", n + "_id" });

            bool MatchesColumnName(IEnumerable<string> source) =>
                SmartAlias(source).Any(n => n.Equals(column.Name, StringComparison.OrdinalIgnoreCase));

            // The first entry whose names match the column name, ignoring case, wins; "OrgUnit_ID"
            // matches the org-unit entry. With no match, the default pair has a null key and the
            // column is left as is.
            var found = mappings.FirstOrDefault(t => MatchesColumnName(t.Value));
            var className = found.Key;
            if (className != null)
            {
                column.ReferenceTo = className;
                column.ValueType = ColumnType.Number;
                column.SearchValueType = ColumnType.Number;
            }

            return column;
        }

        /// <summary>
        /// Returns the owning class and attribute for simple expressions and for T(...) paths, or
        /// an empty array otherwise. "[Status]" with class C gives [C, "Status"].
        /// "T(Order).Customer.Name" gives ["Order", "Customer"], the class in parentheses and the
        /// second dot segment.
        /// </summary>
        private static string[] GetTargetAttributePaths(string className, string expression)
        {
            var match = RegSimpleExpression.Match(expression);
            if (match.Success)
            {
                return new[]
                {
                    className,
                    string.IsNullOrWhiteSpace(match.Groups[1].Value) ? match.Groups[2].Value : match.Groups[1].Value
                };
            }

            match = RegAsql.Match(expression);
            return match.Success && (
                       match.Groups[1].Length > 0 && match.Groups[1].Value.ToUpper()[0] == 'T' ||
                       match.Groups[4].Length > 0 && match.Groups[4].Value.ToUpper()[0] == 'T'
                   )
                ? new[] { match.Groups[2].Value, expression.Split('.')[1] }
                : Array.Empty<string>();
        }

        /// <summary>
        /// Finds the owning query through the column map, then the cached items, then the
        /// repository, and ensures its schema strings are loaded. It returns the title for the
        /// culture or its parent, falling back to the stored title. No audience check is made here.
        /// </summary>
        public string GetColumnLocalizedTitle(Guid columnId, CultureInfo culture = null)
        {
            // GetOrAdd may run the lookup more than once when called concurrently; whatever value
            // is stored, including an empty id, is reused by later calls.
            var id = DataQueryColumnsMap.GetOrAdd(columnId, key =>
            {
                var dqkInCache = _dataQueryInfosCache.Values.Where(w => w != null)
                    .Where(dq => Array.Exists(dq.DataQuery.Columns, c => c.Id == key))
                    .Select(dq => dq.DataQuery.Id).FirstOrDefault();

                return dqkInCache == Guid.Empty
                    ? _repository.GetDataQueryIdByColumnId(key)
                    : dqkInCache;
            });


            // An unknown column, recorded as an empty id, yields null without touching the cache.
            if (id == Guid.Empty) return null;

            var queryInfoCache = GetFromCache(id);

            AddDataQueryStringsFromSchema(queryInfoCache);

            // First throws if the cached query no longer contains the column.
            var column = queryInfoCache.DataQuery.Columns.First(tl => tl.Id == columnId);
            if (queryInfoCache.TitleLocalization != null && queryInfoCache.TitleLocalization.TryGetValue(column.Id, out LocalizationStringValue[] locString))
            {
                if (culture == null)
                    culture = Thread.CurrentThread.CurrentCulture;

                // An exact LCID match is preferred over a match on the parent culture.
                var result = FindColumnLocalizedString(locString, culture.LCID, culture.Parent.LCID);
                if (result != null)
                {
                    return result.Value;
                }
            }

            return string.IsNullOrEmpty(column.Title) ? null : column.Title;
        }

        /// <summary>
        /// Returns the first authorized query for the class, default queries first and then higher
        /// priority, with columns filtered for the caller's device; null when the class has none.
        /// </summary>
        public DataQueryInfo GetByClassName(string className, string userAgent = null, string allowedTypes = null)
        {
            if (string.IsNullOrWhiteSpace(className)) throw new ArgumentNullException(nameof(className));
            var dataQueryCache = GetFromCacheByClass(className);
            return AdjustDataQueryInfo(dataQueryCache, GetDeviceType(userAgent), allowedTypes);
        }

        /// <summary>
        /// Same ordering and audience filter as GetByClassName, but with no device filtering.
        /// </summary>
        public DataQueryInfo[] GetAllByClassName(string className) =>
            string.IsNullOrWhiteSpace(className) ? Array.Empty<DataQueryInfo>()
            : GetAllFromCacheByClass(className).Select(dq => AdjustDataQueryInfo(dq)).ToArray();

        public IEnumerable<DataQueryInfo> GetAllByClassNameWithoutAudienceCheck(string className) =>
            !string.IsNullOrWhiteSpace(className) ? GetAllFromCacheByClassWithoutAudience(className).Select(dq => AdjustDataQueryInfo(dq))
                : Array.Empty<DataQueryInfo>();

        private BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem GetFromCacheByClass(string className)
        {
            return GetAllFromCacheByClass(className).FirstOrDefault();
        }

        private IEnumerable<BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem> GetAllFromCacheByClass(string className)
        {
            if (string.IsNullOrWhiteSpace(className))
            {
                return Array.Empty<BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem>();
            }

            /*
             * Note: UpdateCacheItemInCollection is not invoked, so cache has to be invalidated explicitly
             */
            var ids = _dataQueryByClassNameCache.AddOrGetExisting(className.ToLowerInvariant(), () => _repository.GetDataQueryIdsForClass(className));
            // Audience filtering happens before loading, so queries the caller may not see are
            // never loaded. The sequence is lazy, so each enumeration repeats the checks and cache
            // lookups. Ordering is default first, then higher Priority.
            return ids
                .Where(_audienceManager.CheckAudience)
                .Select(GetFromCache)
                .OrderByDescending(dq => dq.DataQuery.IsDefault)
                .ThenByDescending(dq => dq.DataQuery.Priority);
        }

        private IEnumerable<BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem> GetAllFromCacheByClassWithoutAudience(string className)
        {
            if (string.IsNullOrWhiteSpace(className))
            {
                return Array.Empty<BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem>();
            }

            var ids = _dataQueryByClassNameCache.AddOrGetExisting(className.ToLowerInvariant(), () => _repository.GetDataQueryIdsForClass(className));
            // Same as GetAllFromCacheByClass without the audience filter; callers must do their
            // own access checks.
            return ids.Select(GetFromCache)
                .OrderByDescending(dq => dq.DataQuery.IsDefault)
                .ThenByDescending(dq => dq.DataQuery.Priority);
        }

        public DataQueryInfo GetByName(string name, string userAgent = null, string allowedTypes = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name), @"DataQuery name is not specified");
            }

            var dataQueryCache = GetFromCacheByName(name);
            return AdjustDataQueryInfo(dataQueryCache, GetDeviceType(userAgent), allowedTypes);
        }

        private BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem GetFromCacheByName(string name)
        {
            // The item is also stored under "name: " plus the lowercased name, so both keys lead
            // to the same item and RemoveDataQueryFromCache must clear both.
            var dq = LoadFromCache($"name: {name.ToLower()}", () =>
            {
                var id = _repository.GetDataQueryIdByName(name);
                return id != Guid.Empty ? GetFromCache(id) : null;
            });

            // The audience check runs even on a cache hit, because the cache is shared across
            // users.
            _audienceManager.EnsureHasAudience(dq.DataQuery.Id);
            return dq;
        }

        /// <summary>
        /// Returns a new DataQueryInfo built from the cached one. Titles are localized and columns
        /// filtered for the device. For data definitions, each reference column gets a reference
        /// filter computed for the given entity types. A null item yields null.
        /// </summary>
        private DataQueryInfo AdjustDataQueryInfo(BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem dataQueryCache, DeviceType? device = null, string entityTypes = null)
        {
            if (dataQueryCache == null)
            {
                return null;
            }

            var queryInfo = new DataQueryInfo(dataQueryCache.DataQuery);
            LocalizeDataQuery(queryInfo, dataQueryCache);

            if (device != null)
            {
                queryInfo.Columns = queryInfo.Columns.Where(clm => ShowInDevice(clm.Visibility, device.Value)).ToArray();
            }

            if (!string.IsNullOrEmpty(queryInfo.SchemaClassName))
            {
                // The cast inside the filter assumes every column is a DataQueryReferenceColumn,
                // which GetFromRepository produces.
                foreach (DataQueryReferenceColumn dataQueryReferenceColumn in queryInfo.Columns.Where(clm => !string.IsNullOrEmpty(((DataQueryReferenceColumn)clm).ReferenceTo)))
                {
                    dataQueryReferenceColumn.ReferenceFilter = _schemaService.GetReferenceFilter(entityTypes, queryInfo.SchemaClassName, dataQueryReferenceColumn.ReferenceTo, dataQueryReferenceColumn.Expression);
                }
            }
            return queryInfo;
        }

        private BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem GetFromCache(Guid dataQueryId)
        {
            // An empty id is rejected before any cache access; the cache key is the id in default
            // Guid format.
            if (dataQueryId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(dataQueryId));
            }

            return LoadFromCache(dataQueryId.ToString(), () => GetFromRepository(dataQueryId));
        }

        public DataQueryInfo Get(Guid dataQueryId, DeviceType? device, string entityTypes)
        {
            this._audienceManager.EnsureHasAudience(dataQueryId);
            var dataQueryCache = GetFromCache(dataQueryId);
            return AdjustDataQueryInfo(dataQueryCache, device, entityTypes);
        }

        public DataQueryInfo Get(Guid dataQueryId, string userAgent, string entityTypes)
        {
            // A null user agent gives a null device, which turns off device filtering.
            var device = GetDeviceType(userAgent);
            return this.Get(dataQueryId, device, entityTypes);
        }

        public TableInfo GetHelp(Guid dataQueryId)
        {
            this._audienceManager.EnsureHasAudience(dataQueryId);
            var dataQueryCache = GetFromCache(dataQueryId);
            var dataQuery = AdjustDataQueryInfo(dataQueryCache);
            // Column infos are built from the adjusted copy, so help shows localized,
            // reference-filtered columns, and a Sys-Entity string column is appended.
            var schema = new TableInfo
            {
                Columns = GetColumnInfos(dataQueryCache, true, true, null, null, dataQuery).Union(new[]
                {
                    new ColumnInfo {Key = "Sys-Entity", Type = ColumnType.String}
                }).ToArray(),
                Name = dataQueryCache.DataQuery.Name,
                OperationId = dataQueryCache.DataQuery.Operation,
                SubCollection = dataQueryCache.DataQuery.SubCollection,
                Tag = dataQuery.Tag
            };
            // Every column is labelled with the column class table name.
            foreach (ColumnInfo c in schema.Columns)
            {
                c.Table = "PDRDataQueryClassColumn";
            }
            return schema;
        }

        #region Data for Relation

        private DataQueryRequestResult GetDataForArchivedRelation(DataQueryRelationInfo relationInfo, string whereTemplate = null)
        {
            // Archived relations build their filter with the archived flag set and take the class
            // name from it.
            var filterExpression = GetExtraFilter(relationInfo, whereTemplate ?? relationInfo.WhereExpression, out var className, true);

            // A named query goes through the audience check in GetFromCacheByName; the class-based
            // lookup does not check audiences.
            var dataQueryCacheInfo = string.IsNullOrEmpty(relationInfo.DataQueryName) ? GetFromCacheByClass(className) : GetFromCacheByName(relationInfo.DataQueryName);
            // A null item gives the three fallback columns Id, DisplayString and Sys-ObjectId.
            var columns = LoadColumns(dataQueryCacheInfo, className);

            return _runtimeRepository.GetData(className, new DataQueryRequestInfoEx
            {
                FilterExpression = filterExpression,
                DataQueryId = dataQueryCacheInfo?.DataQuery.Id ?? Guid.Empty,
                QueryColumns = columns,
                OrderBy = relationInfo.GetOrderBy(),
                CustomFilters = GetAdditionalFilterWithParams(relationInfo),
                RelationBaseClassName = relationInfo.EntityClassName,
                RelationName = relationInfo.RelationName,
                RelationBaseId = relationInfo.FragmentId,
                PrimaryFilter = dataQueryCacheInfo?.DataQuery.PrimaryFilter,
                UseObjectId = relationInfo.UseObjectId
            });
        }

        public DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo, string whereTemplate = null)
        {
            // Archived relations use their own path, which sets no paging, quick filters or
            // workspace filter.
            return relationInfo.Archived ? GetDataForArchivedRelation(relationInfo, whereTemplate) : GetDataForRelation(relationInfo, out Guid? _, whereTemplate);
        }

        /// <summary>
        /// Reads the rows related to one base object. The query is the named one or the class
        /// default, and the class comes from the relation filter or from the query. Sort order is
        /// the request's or the query's column defaults. The request carries paging, quick filters
        /// and sub-filters, and the query id used is returned through dataQueryId, or null when
        /// none was found.
        /// </summary>
        public DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo, out Guid? dataQueryId, string whereTemplate = null)
        {
            if (string.IsNullOrEmpty(relationInfo.EntityClassName))
            {
                throw new ArgumentException("EntityClassName property is empty", nameof(relationInfo));
            }

            BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem query = null;
            if (!string.IsNullOrEmpty(relationInfo.DataQueryName))
            {
                query = GetFromCacheByName(relationInfo.DataQueryName);
                _audienceManager.EnsureHasAudience(query.DataQuery.Id);
            }

            var extraFilter = GetExtraFilter(relationInfo, whereTemplate ?? relationInfo.WhereExpression, out var className);

            if (string.IsNullOrEmpty(className))
            {
                className = query?.DataQuery.SchemaClassName;
            }

            // The class lookup may also find nothing; then LoadColumns falls back to its three
            // default columns and no primary filter applies.
            query = query ?? GetFromCacheByClass(className);
            var dataQuery = query?.DataQuery;

            var sortings = relationInfo.GetOrderBy();
            // Column default sorting applies only when the request gives no order.
            if (sortings.Length == 0)
            {
                sortings = GetSortingFromDataQuery(dataQuery);
            }

            dataQueryId = dataQuery?.Id;

            var dataQueryRequestInfo = new DataQueryRequestInfo
            {
                RedFilter = relationInfo.redFilter,
                YellowFilter = relationInfo.yellowFilter,
                GreenFilter = relationInfo.greenFilter,
                DataQueryId = dataQueryId ?? Guid.Empty,
                Page = relationInfo.page,
                PageSize = relationInfo.pageSize,
                OrderBy = sortings,
                Search = relationInfo.search,
                Filters = relationInfo.GetFilters(),
                CustomFilters = GetAdditionalFilterWithParams(relationInfo),
                EntityTypes = SplitTypes(relationInfo.EntityTypeName),
                Archived = relationInfo.Archived,
                FilterExpression = GetSubFilterExpression(relationInfo)
            };
            var extendedRequestInfo = ExtendRequestInfo(dataQueryRequestInfo, LoadColumns(query, className), extraFilter);
            var queryFilters = GetQueryFilters(dataQueryRequestInfo);
            extendedRequestInfo.AttachedFilterGroups = GetAttachedFilterGroups(queryFilters, dataQueryRequestInfo.Filters);
            extendedRequestInfo.OptimizeForGrid = true;
            extendedRequestInfo.RelationBaseClassName = relationInfo.EntityClassName;
            extendedRequestInfo.RelationName = relationInfo.RelationName;
            extendedRequestInfo.RelationBaseId = relationInfo.FragmentId;

            extendedRequestInfo.AddedRelations = relationInfo.AddedRelations;
            extendedRequestInfo.PrimaryFilter = dataQuery?.PrimaryFilter;
            // The workspace filter is applied for the relation's class, which may differ from the
            // query's schema class.
            extendedRequestInfo.PrimaryFilter = this._workspaceFilterService.AddWorkspaceFilter(extendedRequestInfo.PrimaryFilter, className);
            extendedRequestInfo.UseObjectId = relationInfo.UseObjectId;

            return _runtimeRepository.GetData(className, extendedRequestInfo);
        }

        /// <summary>
        /// Counts the rows for a relation with the same filters as GetDataForRelation, but with no
        /// quick filters, no default sorting and no grid optimization.
        /// </summary>
        public int GetDataCountForRelation(DataQueryRelationInfo relationInfo, string whereTemplate = null)
        {
            if (string.IsNullOrEmpty(relationInfo.EntityClassName))
            {
                throw new ArgumentException("EntityClassName property is empty", nameof(relationInfo));
            }

            var extraFilter = GetExtraFilter(relationInfo, whereTemplate ?? relationInfo.WhereExpression, out var className);

            BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem query = null;
            if (!string.IsNullOrEmpty(relationInfo.DataQueryName))
            {
                query = GetFromCacheByName(relationInfo.DataQueryName);
                _audienceManager.EnsureHasAudience(query.DataQuery.Id);
            }

            if (string.IsNullOrEmpty(className))
            {
                className = query?.DataQuery.SchemaClassName;
            }

            query = query ?? GetFromCacheByClass(className);
            var dataQuery = query?.DataQuery;
            var dataQueryRequestInfo = new DataQueryRequestInfo
            {
                Page = relationInfo.page,
                PageSize = relationInfo.pageSize,
                OrderBy = relationInfo.GetOrderBy(),
                Search = relationInfo.search,
                Filters = relationInfo.GetFilters(),
                CustomFilters = GetAdditionalFilterWithParams(relationInfo),
                EntityTypes = SplitTypes(relationInfo.EntityTypeName),
                DataQueryId = dataQuery?.Id ?? Guid.Empty,
                FilterExpression = GetSubFilterExpression(relationInfo)
            };

            var extendedRequestInfo = ExtendRequestInfo(dataQueryRequestInfo, LoadColumns(query, className), extraFilter);
            var queryFilters = GetQueryFilters(dataQueryRequestInfo);
            extendedRequestInfo.AttachedFilterGroups = GetAttachedFilterGroups(queryFilters, dataQueryRequestInfo.Filters);
            extendedRequestInfo.PrimaryFilter = dataQuery?.PrimaryFilter;
            extendedRequestInfo.PrimaryFilter = this._workspaceFilterService.AddWorkspaceFilter(extendedRequestInfo.PrimaryFilter, className);
            extendedRequestInfo.RelationBaseClassName = relationInfo.EntityClassName;
            extendedRequestInfo.RelationName = relationInfo.RelationName;
            extendedRequestInfo.RelationBaseId = relationInfo.FragmentId;
            extendedRequestInfo.AddedRelations = relationInfo.AddedRelations;
            extendedRequestInfo.UseObjectId = relationInfo.UseObjectId;
            return _runtimeRepository.GetDataCount(className, extendedRequestInfo);
        }

        /// <summary>The stored filters named in the relation's SubFilters, each in brackets, joined by "and".</summary>
        private string GetSubFilterExpression(DataQueryRelationInfo relationInfo)
        {
            // Non-guid and empty entries are dropped, and ids missing from the filter cache are
            // skipped; "g1,bad,g2" with cached texts "A=1" and "B=2" gives "(A=1) and (B=2)", and
            // no usable id gives an empty string.
            var filterIds = (relationInfo.SubFilters ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => ConvertHelper.ParseGuid(f)).Where(f => f != Guid.Empty);
            return string.Join(" and ", filterIds.Select(f => {
                if (_filterCache.TryGetCacheItem(f, out var filterExpression))
                    return filterExpression;
                return null;
            }).Where(f => !string.IsNullOrEmpty(f)).Select(f => "(" + f + ")"));
        }

        /// <summary>
        /// When the relation's filter expression carries parameters, they are attached to the
        /// additional filter, creating an empty And group if there is none. relationInfo is changed
        /// in place; without parameters its filter is returned unchanged, possibly null.
        /// </summary>
        private static QueryFilterGroup GetAdditionalFilterWithParams(DataQueryRelationInfo relationInfo)
        {
            if (relationInfo.FilterExpression?.Params.Any() != true)
            {
                return relationInfo.AdditionalFilter;
            }

            if (relationInfo.AdditionalFilter != null)
            {
                relationInfo.AdditionalFilter.Parameters = relationInfo.FilterExpression.Params;
            }
            else
            {
                relationInfo.AdditionalFilter = new()
                {
                    Parameters = relationInfo.FilterExpression.Params,
                    Groups = Array.Empty<QueryFilterGroup>(),
                    LogicalOperator = QueryFilterLogicalOperator.And
                };
            }

            return relationInfo.AdditionalFilter;
        }

        private static string[] SplitTypes(string entityTypeName)
        {
            // Splits on commas and spaces, so "A, B" gives ["A", "B"]; null or empty gives an
            // empty array.
            return string.IsNullOrEmpty(entityTypeName) ? Array.Empty<string>() : entityTypeName.Split(new[] { ',', ' '}, StringSplitOptions.RemoveEmptyEntries);
        }

        #endregion Data for Relation

        /// <summary>
        /// Visits nested groups depth first before the group's own conditions; null groups, null
        /// conditions and a null action are ignored.
        /// </summary>
        private static void CallConditionAction(QueryFilterGroup filter, Action<QueryFilterCondition> action)
        {
            if (filter.Groups != null)
            {
                foreach (var g in filter.Groups)
                {
                    CallConditionAction(g, action);
                }
            }
            if (filter.Conditions != null)
            {
                foreach (var c in filter.Conditions)
                {
                    action?.Invoke(c);
                }
            }
        }

        /// <summary>
        /// Replaces the placeholders named in a comma list with the text of Guid.Empty; only
        /// "{recipient}" and "{service}" are known. The lookup lowercases the element, but the
        /// replacement is case-sensitive on the element's own spelling, so "{Recipient}" matches a
        /// key yet replaces only that exact spelling.
        /// </summary>
        private static string ProcessPlaceholders(string expression, string placeholdersString)
        {
            var result = expression;
            var placeholders = new Dictionary<string, string>
            {
                { "{recipient}", Guid.Empty.ToString() } ,
                { "{service}", Guid.Empty.ToString() } 
            };

            if (!string.IsNullOrWhiteSpace(expression) && !string.IsNullOrWhiteSpace(placeholdersString))
            {
                var elements = placeholdersString.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var element in elements)
                {
                    if (placeholders.TryGetValue(element.ToLower(), out string value)) //not all elements could be in placeholders
                    {
                        result = result.Replace(element, value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the type name of an expression, or null when no usable type is found. With a
        /// class, a condition is typed Boolean when valid, and a column takes the first validated
        /// column's type. With an operation id, the type comes from service metadata. Reference
        /// types are reported as Array.
        /// </summary>
        public string EvaluateExpression(string entityClass, string expression, Guid? operationId, bool isCondition, string placeholders = null)
        {
            expression = ProcessPlaceholders(expression, placeholders);

            //delete any comments from the expression
            string strippedColumnExpression = Regex.Replace(expression, @"/\*.*?\*/", string.Empty,
                RegexOptions.Compiled | RegexOptions.Singleline).Trim();

            ColumnType? type = null;
            string refClass = null;
            if (!string.IsNullOrEmpty(entityClass))
            {
                // Conditions are validated with their comments kept, columns with comments
                // stripped and aliased as Expr.
                var valResult = isCondition
                    ? this._schemaService.ValidateCondition(entityClass, expression)
                    : this._schemaService.ValidateColumns(entityClass, $"{strippedColumnExpression} AS Expr");

                var columns = valResult?.Columns?.FirstOrDefault();
                type = isCondition && (valResult?.IsValid ?? false) ? ColumnType.Boolean : columns?.ValueType;
                refClass = columns?.RelationClass?.ToString();

                //Possible fix SCSM Validation issue:
                if (type == ColumnType.Pickup && refClass != null)
                {
                    type = ColumnType.String;
                }
                else if (type == ColumnType.Reference && refClass != null)
                {
                    type = ColumnType.Array;
                }
            }
            else if (operationId != null && operationId != Guid.Empty)
            {
                var serviceDef = this._serviceManager.GetOperation(operationId.Value);
                string dataType = ServiceUtils.GetMainObjectName(serviceDef, String.Empty);
                var columns = ServiceUtils.GetType(serviceDef, dataType, strippedColumnExpression);
                type = columns?.Type;
                refClass = columns?.ReferenceTo;
            }

            type = type == ColumnType.Reference ? ColumnType.Array : type  /*Possible fix SCSM Validation issue*/;

            // Sort-service types and unknown types give null; any other type gives its enum name,
            // such as "Number".
            return type is not ColumnType.DataGridSortService and not null ? type.ToString() : null;
        }

        /// <summary>
        /// Evaluates each expression for the single value in its Values. A long value is taken as a
        /// pickup value on the pickup attribute's class. Any other value is an id on the relation's
        /// target class. Expressions starting with Subquery( go through ExecuteSubQueryExpression,
        /// plain paths are queried directly, and T(...) paths and unresolved classes give no
        /// result. Null results are dropped.
        /// </summary>
        public ExpressionResult[] ExecuteMultiFragmentExpressions(ExpressionRequest request)
        {
            return request.Expressions.Select(s => new { s, match = RegAsql.Match(s.Expression) })
                                      .Select(s => {
                                          // A failed match leaves all groups empty, which selects
                                          // 'D'; group 1 matches "t" too, so the letter is
                                          // uppercased.
                                          char type = (s.match.Groups[1].Length > 0 ? s.match.Groups[1].Value : s.match.Groups[4].Length > 0 ? s.match.Groups[4].Value : "D").ToUpper()[0];
                                          var className = type == 'T' ? s.match.Groups[2].Value : null;
                                          return new { s = s.s, type, className };
                                      })
                                      .Select(s =>
                                      {
                                          // First throws when Values is empty; only the first pair
                                          // is used.
                                          var pair = s.s.Values.First();
                                          string className;
                                          string whereExpression;
                                          if (pair.Value is long)
                                          {
                                              var attribute = this._schemaService.GetClass(request.ClassName).Attributes.Find(a => a.InternalName == pair.Key && a.IsPickup);
                                              className = attribute?.PickupClass.InternalName;
                                              whereExpression = $"{attribute?.PickupValueDbColumnName} = '{pair.Value}'";
                                          } 
                                          else
                                          {
                                              className = this._schemaService.GetClass(request.ClassName).Relations.Find(
                                                  r => r.AttributeNameLeft == pair.Key)?.ClassRight.InternalName;
                                              // Quotes in the id text are doubled before it is
                                              // placed in the quoted where expression.
                                              var idValue = pair.Value?.ToString().Replace("'", "''");
                                              whereExpression = $"ID = '{idValue}'";
                                          }
                                          if (className == null)
                                          {
                                              return null;
                                          }
                                          ExpressionResult result = s.type switch
                                          {
                                              'S' => ExecuteSubQueryExpression(s.s.Expression, s.s.Name, whereExpression, className, pair.Value,
                                                  GetExpressionResult),
                                              'D' => GetExpressionResult(s.s.Name, whereExpression, className,
                                                  s.s.Expression.Replace(pair.Key + ".", "") + " as exp"),
                                              _ => null
                                          };
                                          return result;
                                      }).Where(w => w != null).ToArray();

            // Returns the first row's first column as display text, null when there is no row or
            // no expression.
            ExpressionResult GetExpressionResult(string resultAttributeName, string whereExpression, string className, string expression)
            {
                if (expression == null)
                {
                    return null;
                }

                return _dbProvider.GetData(className, expression, whereExpression,
                    r => new ExpressionResult { Name = resultAttributeName, DisplayString = r[0].ToString() }).FirstOrDefault();
            }
        }

        /// <summary>
        /// Rewrites a subquery expression into a direct query. "base.X." followed by a dot drops
        /// the X segment and runs against the caller's class and where. Otherwise "Subquery(Orders
        /// as o, o.Total, o.CustomerId = base.Id)" becomes "Total as exp" on Orders with where
        /// "CustomerId = 'value'". The alias prefix is removed and base references become the
        /// quoted value.
        /// </summary>
        private static ExpressionResult ExecuteSubQueryExpression(string expression, string resultAttributeName, string idField, string className, object value,
            Func<string, string, string, string, ExpressionResult> getData)
        {
            var regBase = new Regex(@"base\s*\.\s*(\w+)(\.)?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var match = regBase.Match(expression);
            // An expression without a base reference gives no result.
            if (!match.Success)
            {
                return null;
            }

            if (match.Groups[2].Value == ".")
            {
                return getData(resultAttributeName, idField, className, expression.Substring(0, match.Index) + "base." + expression.Substring(match.Index + match.Length) + " as exp");
            }

            var regSubquery = new Regex(@"subquery\(([\w\[\]-]+)\s+as\s+([^,]+),[^.]+\.([^,]+),\s*([^)]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            match = regSubquery.Match(expression);
            if (!match.Success)
            {
                return null;
            }

            var table = match.Groups[1].Value;
            var alias = match.Groups[2].Value;
            var newExpr = match.Groups[3].Value + " as exp";
            var where = Regex.Replace(match.Groups[4].Value, $@"{alias}\s*\.", "");
            var escapedValue = value?.ToString().Replace("'", "''");
            where = Regex.Replace(where, @"base\s*\.\s*[\w\[\]-]+", $"'{escapedValue}'");
            return getData(resultAttributeName, where, table, newExpr);
        }

        DeviceType? IDataQueryService.GetDeviceType(string userAgent)
        {
            return GetDeviceType(userAgent);
        }

        /// <summary>
        /// Maps a user agent to a device type by running ordered regex checks; the first hit wins
        /// and a null agent gives null. TV and console tokens, desktop systems and crawlers give
        /// Console. Tablet tokens give Mobile. Mobile browser tokens give MobileOrOther, which is
        /// also the fallback for any unmatched agent.
        /// </summary>
        public static DeviceType? GetDeviceType(string userAgent)
        {
            if (null == userAgent) return null;

            if (Regex.IsMatch(userAgent, @"GoogleTV|SmartTV|Internet.TV|NetCast|NETTV|AppleTV|boxee|Kylo|Roku|DLNADOC|CE\-HTML", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            if (Regex.IsMatch(userAgent, @"Xbox|PLAYSTATION.3|Wii", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            // The generic "tablet" token counts only when the RX-34 token is absent.
            if (Regex.IsMatch(userAgent, @"iP(a|ro)d", RegexOptions.IgnoreCase) || (Regex.IsMatch(userAgent, @"tablet", RegexOptions.IgnoreCase) && !Regex.IsMatch(userAgent, @"RX-34", RegexOptions.IgnoreCase)) || Regex.IsMatch(userAgent, @"FOLIO", RegexOptions.IgnoreCase))
            {
                return DeviceType.Mobile;
            }
            // Android on Linux counts here only without the phone-browser tokens listed, which
            // send the agent on to the later checks.
            if (Regex.IsMatch(userAgent, @"Linux", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"Android", RegexOptions.IgnoreCase) && !Regex.IsMatch(userAgent, @"Fennec|mobi|HTC.Magic|HTCX06HT|Nexus.One|SC-02B|fone.945", RegexOptions.IgnoreCase))
            {
                return DeviceType.Mobile;
            }
            if (Regex.IsMatch(userAgent, @"Kindle", RegexOptions.IgnoreCase) || (Regex.IsMatch(userAgent, @"Mac.OS", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"Silk", RegexOptions.IgnoreCase)))
            {
                return DeviceType.Mobile;
            }
            if (Regex.IsMatch(userAgent, @"GT-P10|SC-01C|SHW-M180S|SGH-T849|SCH-I800|SHW-M180L|SPH-P100|SGH-I987|zt180|HTC(.Flyer|\\_Flyer)|Sprint.ATP51|ViewPad7|pandigital(sprnova|nova)|Ideos.S7|Dell.Streak.7|Advent.Vega|A101IT|A70BHT|MID7015|Next2|nook", RegexOptions.IgnoreCase) || (Regex.IsMatch(userAgent, @"MB511", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"RUTEM", RegexOptions.IgnoreCase)))
            {
                return DeviceType.Mobile;
            }
            if (Regex.IsMatch(userAgent, @"BOLT|Fennec|Iris|Maemo|Minimo|Mobi|mowser|NetFront|Novarra|Prism|RX-34|Skyfire|Tear|XV6875|XV6975|Google.Wireless.Transcoder", RegexOptions.IgnoreCase))
            {
                return DeviceType.MobileOrOther;
            }
            if (Regex.IsMatch(userAgent, @"Opera", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"Windows.NT.5", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"HTC|Xda|Mini|Vario|SAMSUNG\-GT\-i8000|SAMSUNG\-SGH\-i9", RegexOptions.IgnoreCase))
            {
                return DeviceType.MobileOrOther;
            }
            // The first Windows test is case-sensitive and excludes agents mentioning a phone; the
            // second catches short Windows tokens ignoring case.
            if (Regex.IsMatch(userAgent, @"Windows.(NT|XP|ME|9)") && !Regex.IsMatch(userAgent, @"Phone", RegexOptions.IgnoreCase) || Regex.IsMatch(userAgent, @"Win(9|.9|NT)", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            if (Regex.IsMatch(userAgent, @"Macintosh|PowerPC", RegexOptions.IgnoreCase) && !Regex.IsMatch(userAgent, @"Silk", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            if (Regex.IsMatch(userAgent, @"Linux", RegexOptions.IgnoreCase) && Regex.IsMatch(userAgent, @"X11", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            if (Regex.IsMatch(userAgent, @"Solaris|SunOS|BSD", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            // Crawler tokens give Console unless the agent also says Mobile.
            if (Regex.IsMatch(userAgent, @"Bot|Crawler|Spider|Yahoo|ia_archiver|Covario-IDS|findlinks|DataparkSearch|larbin|Mediapartners-Google|NG-Search|Snappy|Teoma|Jeeves|TinEye", RegexOptions.IgnoreCase) && !Regex.IsMatch(userAgent, @"Mobile", RegexOptions.IgnoreCase))
            {
                return DeviceType.Console;
            }
            return DeviceType.MobileOrOther;
        }

        /// <summary>
        /// Removes every cache key a query may have: its id, its lowercased name, and for each
        /// device value "{id}_{n}" and "{Name}_{n}" with the name as stored. Each key is reported
        /// to subscribers whether or not it was present, then the class list and the SQL query
        /// service's entries are removed.
        /// </summary>
        public void RemoveDataQueryFromCache(DataQueryInfo dataQueryInfo)
        {
            var allCacheKeys = new List<string>{
                $"{dataQueryInfo.Id}",
                $"name: {dataQueryInfo.Name.ToLower()}"
            };
            var devices = Enum.GetValues(typeof(DeviceType));
            // The loop casts each boxed DeviceType to int, which requires an int underlying type.
            foreach (int device in devices)
            {
                allCacheKeys.AddRange(new[]{
                    $"{dataQueryInfo.Id}_{device}",
                    $"{dataQueryInfo.Name}_{device}"
                });
            }

            foreach (var cacheKey in allCacheKeys)
            {
                _dataQueryInfosCache.RemoveEntry(cacheKey);
                CachedDataQueryRemoved?.Invoke(cacheKey);
            }

            if (!string.IsNullOrWhiteSpace(dataQueryInfo.SchemaClassName))
            {
                // The class list is removed under its lowercased key, but subscribers receive the
                // class name as stored.
                _dataQueryByClassNameCache.RemoveEntry(dataQueryInfo.SchemaClassName.ToLowerInvariant());
                CachedDataQueryRemoved?.Invoke(dataQueryInfo.SchemaClassName);
            }

            this._sqlDataQueryService.RemoveCacheItems(dataQueryInfo.Id, this.CachedDataQueryRemoved);
        }

        /// <summary>
        /// Makes a name unique and at most 30 characters, recording it in usedNames. A taken or too
        /// long name is cut to 28 characters and a counter appended; counters add up, so with
        /// "Name" and "Name0" taken, "Name" becomes "Name0" and then "Name01". A 35-character name
        /// becomes its first 28 characters plus "0".
        /// </summary>
        private static string GetUniqueColumnName(string candidateName, ICollection<string> usedNames)
        {
            var i = 0;
            while (true)
            {
                // The check is case-sensitive because it uses List.Contains with default string
                // equality.
                if (candidateName.Length > 30 || usedNames.Contains(candidateName))
                {
                    candidateName = candidateName.Substring(0, Math.Min(28, candidateName.Length)) + i;
                    i++;
                }
                else
                {
                    usedNames.Add(candidateName);
                    return candidateName;
                }
            }
        }

        /// <summary>
        /// Gives each column a unique name, the schema title type, and a width and alignment chosen
        /// by value type. Types not listed keep their width and alignment.
        /// </summary>
        private static IEnumerable<DataQueryColumn> SetColumnByType(IEnumerable<DataQueryColumn> columns)
        {
            var usedColumnNames = new List<string>();
            // An IList input is changed in place and returned; any other sequence is copied once
            // so the changes show in the returned list.
            var list = columns as IList<DataQueryColumn> ?? new List<DataQueryColumn>(columns);
            foreach (var dataQueryColumn in list)
            {
                dataQueryColumn.Name = GetUniqueColumnName(dataQueryColumn.Name, usedColumnNames);
                dataQueryColumn.TitleType = DataQueryColumnTitleType.SchemaTitle;

                switch (dataQueryColumn.ValueType)
                {
                    case ColumnType.Boolean:
                        dataQueryColumn.Width = "50";
                        dataQueryColumn.Alignment = (int)ColumnAlign.Align;
                        break;
                    case ColumnType.Pickup:
                    case ColumnType.ManyPickup:
                    case ColumnType.PickupWithManyReference:
                    case ColumnType.Reference:
                    case ColumnType.Unknown:
                        var dqColumn = dataQueryColumn as DataQueryReferenceColumn;
                        // References with a target get a wide left-aligned cell; other
                        // reference-like types get a narrow centered one.
                        if (dqColumn != null && !string.IsNullOrEmpty(dqColumn.ReferenceTo))
                        {
                            dataQueryColumn.Width = "200";
                            dataQueryColumn.Alignment = (int) ColumnAlign.Left;
                        }
                        else
                        {
                            dataQueryColumn.Width = "75";
                            dataQueryColumn.Alignment = (int) ColumnAlign.Center;
                        }
                        break;
                    case ColumnType.Date:
                        dataQueryColumn.Width = "100";
                        dataQueryColumn.Alignment = (int)ColumnAlign.Left;
                        break;
                    case ColumnType.String:
                        if (dataQueryColumn.Width != null) dataQueryColumn.Width = "150";
                        dataQueryColumn.Alignment = (int)ColumnAlign.Left;
                        break;
                    case ColumnType.Array:
                        dataQueryColumn.Width = "150";
                        dataQueryColumn.Alignment = (int)ColumnAlign.Left;
                        break;
                    case ColumnType.Number:
                        dataQueryColumn.Width = "125";
                        dataQueryColumn.Alignment = (int)ColumnAlign.Left;
                        break;
                }
            }

            return list;
        }

        public IEnumerable<DataQueryColumn> LoadColumns(Guid operationId, string subCollection = null)
        {
            // The operation's result type, within the optional sub-collection, gives the columns,
            // which are then named and sized by SetColumnByType.
            var firstService = _serviceManager.GetOperation(operationId);
            var columns = ServiceUtils.ToDataQueryColumn(firstService, subCollection);
            return SetColumnByType(columns);
        }

        /// <summary>
        /// Temporary basic implementation for getting columns for Data Defintion
        /// </summary>
        /// <param name="queryInfo">queryInfo</param>
        private QueryColumn[] LoadColumns(BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem queryInfo, string className)
        {
            // With no query item, three default columns are used: Id, a keyword DisplayString from
            // the class display expression or the quoted fallback, and Sys-ObjectId. Otherwise the
            // query's columns are used with the class as base, so the display name is not wrapped
            // in T(...).
            return queryInfo == null ? new[]
            {
                new QueryColumn{Expression = "Id", Key = "Id", Type = ColumnType.Number},
                new QueryColumn{Expression = _schemaService.GetClassDisplayExpression(className) ?? _defaultDisplayExpression, Title = "DisplayString", Key = "DisplayString", Keyword = true},
                new QueryColumn{Expression = "[Expression-ObjectID]", Key = "Sys-ObjectId", Type = ColumnType.Number}
            } : GetColumnInfos(queryInfo, true, true, null, className).ToArray();
        }

        public IEnumerable<DataQueryColumn> LoadSqlQueryColumns(string sqlQuery)
        {
            // The SQL text must run on the server before its column metadata is read.
            ValidateSqlOnServer(sqlQuery, "SQLQueryIsIncorrect", "Load Column. Provided SQL Query is incorrect. {0}");
            return SetColumnByType(_repository.GetSqlQueryColumns(sqlQuery));
        }

        private BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem LoadFromCache(string cacheKey, Func<BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem> getFromRepositoryFn)
        {
            // The factory's result is stored under the key; whether it runs once when called
            // concurrently depends on the cache implementation.
            return _dataQueryInfosCache.AddOrGetExisting(cacheKey, getFromRepositoryFn);
        }

        private void LocalizeDataQuery(DataQueryInfo queryInfo, BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem dataQuery)
        {
            // A null item leaves the copy unlocalized.
            if (dataQuery == null)
            {
                return;
            }

            // Schema strings must be loaded before titles are chosen, because they fill
            // TitleLocalization.
            AddDataQueryStringsFromSchema(dataQuery);
            LocalizeTitle(queryInfo, dataQuery.TitleLocalization);
        }

        /// <summary>
        /// Loads schema-based localization once per language into the cache item, then records both
        /// the current culture's LCID and its parent's. Additions to the shared list use
        /// double-checked locking under LcidLock.
        /// </summary>
        private void AddDataQueryStringsFromSchema(BizLogic.ContentWidget.Cache.DataQueryInfoCacheItem dataQuery)
        {
            var lcid = Thread.CurrentThread.CurrentCulture.LCID;
            var parentLcid = Thread.CurrentThread.CurrentCulture.Parent.LCID;

            // After a load for a regional culture its parent is also recorded, so a later request
            // in either culture skips the load.
            if (dataQuery.LoadedSchemaLcid?.Exists(l => l == lcid || l == parentLcid) == true)
            {
                // Already loaded in any of the languages. That is better than nothing.
                return;
            }

            _repository.LoadDataQuerySchemaLocalization(dataQuery.DataQuery, dataQuery.TitleLocalization);

            if (dataQuery.LoadedSchemaLcid == null)
            {
                lock (LcidLock)
                {
                    dataQuery.LoadedSchemaLcid ??= new List<int>();
                }
            }

            void SetLoadedGuard(int targetLcid)
            {
                if (dataQuery.LoadedSchemaLcid.Contains(targetLcid)) return;

                lock (LcidLock)
                {
                    if (!dataQuery.LoadedSchemaLcid.Contains(targetLcid))
                    {
                        dataQuery.LoadedSchemaLcid.Add(targetLcid);
                    }
                }
            }

            SetLoadedGuard(lcid);
            SetLoadedGuard(parentLcid);
        }

        /// <summary>
        /// Columns with localization entries take the title for the current culture or its parent;
        /// columns whose titles come from expressions keep their title.
        /// </summary>
        private static void LocalizeTitle(DataQueryInfo dataQuery, IReadOnlyDictionary<Guid, LocalizationStringValue[]> locStrings)
        {
            var lcid = Thread.CurrentThread.CurrentCulture.LCID;
            var parentLcid = Thread.CurrentThread.CurrentCulture.Parent.LCID;
            foreach (var column in dataQuery.Columns)
            {
                if (locStrings?.ContainsKey(column.Id) != true || column.TitleType == DataQueryColumnTitleType.Expression)
                    continue;

                var locString = locStrings[column.Id];
                if (locString != null && locString.Length > 0)
                {
                    var result = FindColumnLocalizedString(locString, lcid, parentLcid);
                    if (result != null)
                    {
                        column.Title = result.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-empty entry for the exact LCID at once, else the last non-empty
        /// entry for the parent LCID, else null; with entries (P, "A") and (L, "") for culture L
        /// with parent P, the result is "A".
        /// </summary>
        private static LocalizationStringValue FindColumnLocalizedString(IEnumerable<LocalizationStringValue> locStrings, int lcid, int parentLcid)
        {
            LocalizationStringValue parentString = null;
            foreach (var result in locStrings)
            {
                if (result.Lcid == lcid && !string.IsNullOrEmpty(result.Value))
                {
                    //the same LCID
                    return result;
                }
                if (result.Lcid == parentLcid && !string.IsNullOrEmpty(result.Value))
                {
                    //language only
                    parentString = result;
                }
            }
            return parentString;
        }

        /// <summary>
        /// Visibility 0 shows a column on every device, 1 on all but MobileOrOther, 2 only on
        /// Console, 3 only on MobileOrOther; any other value hides it.
        /// </summary>
        private static bool ShowInDevice(int columnVisibility, DeviceType device)
        {
            switch (columnVisibility)
            {
                case 0:
                    return true;

                case 1:
                    return !(device == DeviceType.MobileOrOther);

                case 2:
                    return device == DeviceType.Console;

                case 3:
                    return device == DeviceType.MobileOrOther;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares ignoring case under the invariant culture; a null expression does not match.
        /// </summary>
        private static bool IsTypeDisplayColumn(string columnExpr)
        {
            return string.Compare(columnExpr, TypeDisplayValueColumnName, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Runs the global search over every non-archived widget list and returns one result per
        /// list that has hits, largest count first. The sequence is lazy, so queries run when the
        /// caller enumerates it. The principal captured at the call is restored inside each step so
        /// those queries use the caller's identity.
        /// </summary>
        public IEnumerable<GlobalSearchResult> GetGlobalSearchData(GlobalSearchRequestInfo globalSearchRequestInfo, string userAgent)
        {
            var principal = Thread.CurrentPrincipal;
            return globalSearchRequestInfo.ObjectsForSearch
                .Where(w => !w.ContentWidgetList.Archived)
                .Select(s =>
                {
                    string[] classNames = s.ContentWidgetList?.Entities?.Select(e => e.Name).ToArray();
                    Thread.CurrentPrincipal = principal;
                    var dataQueryRequestInfo = new DataQueryRequestInfo
                    {
                        FilterExpression = _widgetListService.AppendStructureToFilter(s.ContentWidgetList?.FilterExpression,
                                                                                      s.WidgetId, s.StructureNodeId),
                        LoadCountForcibly = true,
                        DataQueryId = s.DataQueryId,
                        Search = globalSearchRequestInfo.Keyword,
                        PageSize = globalSearchRequestInfo.PageSize,
                        EntityTypes = classNames,
                        OrderBy = GetOrderBy(s.OrderBy),
                        Filters = s.Filters
                    };

                    // In lazy mode only counts are fetched; a service-based query counts as -1 and
                    // sorts last.
                    var result = globalSearchRequestInfo.LazyMode ? new DataQueryRequestResult { TotalCount = GetDataCount(dataQueryRequestInfo, Guid.Empty) }
                                                                  : GetData(dataQueryRequestInfo);
                    return new { request = s, requestInfo = dataQueryRequestInfo, entityTypes = classNames, result };
                })
                .Where(w => w.result.Data == null || w.result.TotalCount != 0)
                .OrderByDescending(o => o.result.TotalCount)
                .Select((s, i) =>
                {
                    Thread.CurrentPrincipal = principal;
                    // In lazy mode the list with the most hits also gets its rows, so the first
                    // tab can show data with no extra request.
                    if (globalSearchRequestInfo.LazyMode && i == 0)
                    {
                        // load the result here so we can save an extra dataQuery
                        s.requestInfo.LoadCountForcibly = false;
                        s.requestInfo.TotalCounted = false;
                        var tmpResult = GetData(s.requestInfo);
                        s.result.Data = tmpResult.Data;
                    }

                    return new GlobalSearchResult
                    {
                        DataQueryId = s.request.DataQueryId,
                        DataQuery = Get(s.request.DataQueryId, userAgent, null),
                        WidgetId = s.request.WidgetId,
                        ContentWidgetList = s.request.ContentWidgetList,
                        Data = s.result.Data?.AsEnumerable().PrepareForSerialization(),
                        Count = s.result.TotalCount,
                        Filters = s.request.Filters,
                        StructureNodeId = s.request.StructureNodeId
                    };
                });
        }

        /// <summary>
        /// Parses "Name desc,Created" into Name descending and Created ascending. Each comma part
        /// is split on spaces; with more than one token, the last is the direction, parsed ignoring
        /// case, and the rest is the trimmed column. An unknown direction makes Enum.Parse throw.
        /// </summary>
        public Order[] GetOrderBy(string orderBy)
        {
            if (string.IsNullOrEmpty(orderBy))
            {
                return Array.Empty<Order>();
            }
            return orderBy.Split(',').Select(s => new
            {
                s,
                o = s.Split(' ')
            }).Select(a => new Order
            {
                Column = a.o.Length > 1 ? a.s.Substring(0, a.s.Length - a.o[a.o.Length - 1].Length).Trim() : a.o[0],
                Type = a.o.Length > 1 ? (OrderType)Enum.Parse(typeof(OrderType), a.o[a.o.Length - 1], true) : OrderType.Asc
            }).ToArray();
        }

        /// <summary>
        /// Uses each column's stored Sorting as the default order when it equals Asc or Desc; a
        /// null query or null columns give an empty array.
        /// </summary>
        private static Order[] GetSortingFromDataQuery(DataQueryInfo dataQuery) =>
            dataQuery?.Columns?
                .Where(col => col.Sorting is (int)OrderType.Asc or (int)OrderType.Desc)
                .Select(col => new Order
                {
                    Column = col.Name,
                    Type = (OrderType) col.Sorting
                })
                .ToArray() ?? Array.Empty<Order>();
    }
}
