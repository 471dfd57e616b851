/*
 * Gates widget data reads and exports behind one rule: a request that carries free-form filter
 * text (where clauses, expression-valued filter conditions or raw SQL) may proceed only if the
 * global configuration does not require parameterized filters or the current user is an admin.
 * Most public methods first run one of the three CheckSecurity overloads or GetSecureFilter, then
 * hand the call to the data query, entity data, list widget, fragment or export service. The check
 * always comes before the delegation, so a rejected request reaches no backing service. The
 * injected services are set once in the constructor, and the class holds no other state.
 */
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Platform.UserManagement.Users;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.ExportEntity;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using GlobalConfigurationProvider = talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class ContentWidgetSecurityService : IContentWidgetSecurityService
    {
        private readonly IDataQueryService _dataQueryService;
        private readonly IContentWidgetCommonService _contentWidgetCommonService;
        private readonly IPandoraUserProfile _pandoraUserProfile;
        private readonly IContentWidgetService _contentWidgetService;
        private readonly IEntityDataService _entityDataService;
        private readonly IContentWidgetListService _listWidgetService;
        private readonly IFragmentService _fragmentService;
        private readonly IExportManager _exportManager;

        public ContentWidgetSecurityService(
            IDataQueryService dataQueryService,
            IContentWidgetCommonService contentWidgetCommonService,
            IPandoraUserProfile pandoraUserProfile,
            IContentWidgetService contentWidgetService,
            IEntityDataService entityDataService,
            IContentWidgetListService listWidgetService,
            IFragmentService fragmentService,
            IExportManager exportManager)
        {
            _dataQueryService = dataQueryService;
            _contentWidgetCommonService = contentWidgetCommonService;
            _pandoraUserProfile = pandoraUserProfile;
            _contentWidgetService = contentWidgetService;
            _entityDataService = entityDataService;
            _listWidgetService = listWidgetService;
            _fragmentService = fragmentService;
            _exportManager = exportManager;
        }

        /// <summary>
        /// The check runs before the template lookup, so a rejected custom filter never reaches it.
        /// The widget and source resolve to a data query id plus its stored filter expression, and
        /// both are passed on together with the caller's custom filters and Guid.Empty as the
        /// object id.
        /// </summary>
        public DataQueryRequestResult GetDataQueryData(Guid widgetId, Guid sourceId, DataQueryRequest dqRequest, QueryFilterGroup customFilters)
        {
            CheckSecurity(customFilters);
            var filterTempHelp = _contentWidgetCommonService.GetFilterTemplateDetails(widgetId, sourceId);
            return _dataQueryService.GetData(filterTempHelp.DataQueryId.Value, dqRequest, Guid.Empty, customFilters, filterTempHelp.FilterExpression);
        }

        /// <summary>
        /// With no customFilters, the default null has no conditions, so the check passes and the
        /// query runs with no stored filter expression.
        /// </summary>
        public DataQueryRequestResult GetDataQueryData(Guid dataQueryId, DataQueryRequest dqRequest, QueryFilterGroup customFilters = null)
        {
            CheckSecurity(customFilters);
            return _dataQueryService.GetData(dataQueryId, dqRequest, Guid.Empty, customFilters, null);
        }

        /// <summary>
        /// A null or empty filter skips both the check and the alias validation and goes straight
        /// to the data source. Otherwise the check runs, and the alias must name a source declared
        /// on the widget template.
        /// </summary>
        public MinimalEntity GetDataDefinitionSourceData(Guid widgetId, string filter, string alias, string orderBy, int? page, int? pageSize, out int totalCount)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return _contentWidgetCommonService.GetDataSourceData(widgetId, filter, alias, orderBy, out totalCount, page, pageSize);
            }

            CheckSecurity();

            // The alias must split into exactly two non-empty parts. For example, "Orders.Order"
            // gives path "Orders" and data definition "Order", while "Orders", "a.b.c" or ".Order"
            // throw. A null alias leaves splitAlias null, and null != 2 is true, so it throws too.
            var splitAlias = alias?.Split('.');
            if (splitAlias?.Length != 2 || string.IsNullOrEmpty(splitAlias[0]) || string.IsNullOrEmpty(splitAlias[1]))
            {
                throw new PandoraException("Wrong source alias provided");
            }

            var widget = _contentWidgetService.GetWidgetTemplate(widgetId);
            // The template's DataModelExtensions string is JSON, parsed into the model whose
            // Sources list holds the declared path and definition pairs.
            var definitionSource = widget.Template.DataModelExtensions.FromJson<DataModelExtension>(); ;
            var source = (from x in definitionSource.Sources where x.Path == splitAlias[0] && x.DataDefinition == splitAlias[1] select x).FirstOrDefault();
            // Only the source's existence is checked here. The call then receives the original
            // arguments unchanged.
            return (source != null) ? _contentWidgetCommonService.GetDataSourceData(widgetId, filter, alias, orderBy, out totalCount, page, pageSize) : throw new PandoraException("Source not found");
        }

        /// <summary>
        /// The relation's structured filter expression becomes a parameterized filter if possible.
        /// A raw where expression only triggers the security check.
        /// </summary>
        public DataQueryRequestResult GetDataForRelation(DataQueryRelationInfo relationInfo)
        {
            var filter = GetSecureFilter(relationInfo.FilterExpression, relationInfo.WhereExpression);
            return _dataQueryService.GetDataForRelation(relationInfo, filter);
        }

        public int GetDataCountForRelation(DataQueryRelationInfo relationInfo)
        {
            var filter = GetSecureFilter(relationInfo.FilterExpression, relationInfo.WhereExpression);
            return _dataQueryService.GetDataCountForRelation(relationInfo, filter);
        }

        public EntityFragmentResult GetEntityFragments(EntityFragmentRequest request)
        {
            var filter = GetSecureFilter(request.FilterExpression, request.Filter);
            return _entityDataService.GetEntityFragments(request, filter);
        }

        public IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData)
        {
            var filter = GetSecureFilter(treeData.FilterExpression, treeData.Filter);
            return _entityDataService.GetDataTree(treeData, filter);
        }

        /// <summary>
        /// The list widget service builds the full query info from the widget, the request, the
        /// user filters and the optional tree node id.
        /// </summary>
        public DataQueryRequestResult GetDataQueryData(Guid widgetId, DataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId)
        {
            CheckSecurity(userFilters);
            var queryInfo = _listWidgetService.GetQueryInfo(widgetId, dsRequest, userFilters, null, nodeId);

            return _dataQueryService.GetData(queryInfo, objectId: Guid.Empty);
        }

        public int GetDataQueryDataCount(Guid widgetId, DataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId = null)
        {
            CheckSecurity(userFilters);
            var queryInfo = _listWidgetService.GetQueryInfo(widgetId, dsRequest, userFilters, null, nodeId);

            return _dataQueryService.GetDataCount(queryInfo, Guid.Empty);
        }

        /// <summary>
        /// The user filters go both into the query info and into the grouping request as
        /// CustomFilters, alongside the request's grouping columns and search keyword.
        /// </summary>
        public DataQueryGroupResult[] GetDataQueryGroupData(Guid widgetId, GroupDataQueryRequest dsRequest, QueryFilterGroup userFilters, Guid? nodeId = null)
        {
            CheckSecurity(userFilters);
            var queryInfo = _listWidgetService.GetQueryInfo(widgetId, dsRequest, userFilters, null, nodeId);
            var groupingInfo = new GroupingRequestInfo
            {
                GroupByColumns = dsRequest.ByColumns,
                SearchKeyword = dsRequest.search,
                CustomFilters = userFilters,
            };

            return _dataQueryService.GetGroupData(queryInfo, groupingInfo);
        }

        /// <summary>
        /// Only the request's Where text triggers the check. A null or empty Where passes.
        /// </summary>
        public JsonDataTable GetFragmentsList(string ddName, FragmentListRequest request)
        {
            CheckSecurity(request);
            return _fragmentService.GetList(ddName, request);
        }

        public JsonDataTable GetRelationItems(string ddName, Guid fragmentId, string relationName, FragmentListRequest request)
        {
            CheckSecurity(request);
            return _fragmentService.GetRelationItems(ddName, fragmentId, relationName, request);
        }

        /// <summary>
        /// Loading columns from raw SQL always requires the check, whatever the query contains.
        /// </summary>
        public IEnumerable<DataQueryColumn> LoadSqlQueryColumns(string sqlQuery)
        {
            CheckSecurity();
            return _dataQueryService.LoadSqlQueryColumns(sqlQuery);
        }

        public ExportResult Export(ExportData exportData, string userAgent)
        {
            CheckSecurity(exportData.ActiveFilter);
            return _exportManager.Export(exportData, userAgent);
        }

        /// <summary>
        /// A non-empty where expression requires the check outright. Otherwise, only
        /// expression-valued conditions in the additional filter trigger it.
        /// </summary>
        public ExportResult ExportObjectRelations(DataQueryRelationInfo relationInfo, string userAgent)
        {
            if (!string.IsNullOrEmpty(relationInfo.WhereExpression))
            {
                CheckSecurity();
            }
            else
            {
                CheckSecurity(relationInfo.AdditionalFilter);
            }

            return _exportManager.ExportObjectRelations(relationInfo, userAgent);
        }

        public ExportResult ExportObjectFragments(ExportFragmentsRequest request, string userAgent)
        {
            CheckSecurity(request.ActiveFilter);
            return _exportManager.ExportObjectFragments(request, userAgent);
        }

        /// <summary>
        /// If the export manager can turn the structured filter expression into a parameterized
        /// filter, that string is returned and the where expression is not checked at all.
        /// Otherwise a non-null where expression triggers the check, and null is returned, so the
        /// callee gets no prebuilt filter.
        /// </summary>
        private string GetSecureFilter(DataQueryFilterExpression filterExpression, string whereExpression)
        {
            var parameterizedFilter = _exportManager.GetParameterizedFilter(filterExpression);
            if (parameterizedFilter != null)
            {
                return parameterizedFilter;
            }

            // This is a null test, not an emptiness test, so an empty where expression still
            // triggers the check. The FragmentListRequest overload differs here: it lets an empty
            // Where through.
            if (whereExpression != null)
            {
                CheckSecurity();
            }

            return null;
        }

        /// <summary>
        /// Throws only when AllowParameterizedFiltersOnly is on and the profile, viewed as
        /// IUserOwnership, is not an admin. The message is the ParameterizedFiltersOnly text from
        /// the ValnonexIAM resources in the current language.
        /// </summary>
        private void CheckSecurity()
        {
            var config = GlobalConfigurationProvider.Instance.GlobalConfiguration;

            if (config.AllowParameterizedFiltersOnly && !((IUserOwnership)_pandoraUserProfile).IsAdmin)
            {
                throw new PandoraException("ParameterizedFiltersOnly", IamTextResourceManager.CurrentManager.GetText("ValnonexIAM", "ParameterizedFiltersOnly", IamTextResourceManager.CurrentManager.CurrentLanguage));
            }
        }

        /// <summary>
        /// A condition needs the check only when its Value is non-empty and IsExpression is exactly
        /// true. For example, Value "Amount &gt; 10" with IsExpression true triggers it, but the
        /// same value with IsExpression false or null does not. Null groups, null condition lists
        /// and null conditions are skipped.
        /// </summary>
        private void CheckSecurity(QueryFilterGroup filterGroup)
        {
            var conditions = filterGroup?.Conditions;
            if (conditions != null && conditions.Any(filterExpression => filterExpression?.Value?.Length > default(int) && filterExpression.IsExpression == true))
            {
                CheckSecurity();
            }
        }

        private void CheckSecurity(FragmentListRequest request)
        {
            if (string.IsNullOrEmpty(request.Where))
            {
                return;
            }

            CheckSecurity();
        }
    }
}
