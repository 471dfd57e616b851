/*
 * Builds the query description used to fetch data for a list-type content widget. GetQueryInfo
 * first checks the word count of the caller's filters, then loads the widget definition through a
 * common service that is resolved lazily and cached in a field. It copies the widget settings into
 * a new request info object and overlays paging, sorting, columns and filter values from the
 * incoming request. Finally it narrows the widget's filter expression to a navigation structure
 * node when one is given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Valnonex.Common;
using Valnonex.Configuration.Global;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts;


namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class ContentWidgetListService : IContentWidgetListService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly INavigationRepository _navigationRepository;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDependencyResolver _resolver;
        /// <summary>
        /// Not injected by the constructor; GetRequestInfo resolves it from _resolver on first use
        /// and reuses it on every later call.
        /// </summary>
        private IContentWidgetCommonService _widgetCommon;

        public ContentWidgetListService(INavigationRepository navigationRepository, IDependencyResolver resolver)
        {
            _navigationRepository = navigationRepository;
            _resolver = resolver;
        }

        /// <summary>
        /// Walks the filter group tree depth-first, checking each group's own conditions before its
        /// child groups. A group whose Conditions is null returns at once, so its Groups are not
        /// visited either.
        /// </summary>
        private static void CheckWordConditionsCount(QueryFilterGroup filter)
        {
            if (filter?.Conditions == null)
                return;

            // The limit is read from the global configuration singleton again at every level of
            // the recursion.
            var maxWordsPerCondition = talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.GlobalConfiguration.MaxWordsPerCondition;
            foreach (var condition in filter.Conditions)
            {
                switch (condition.Operator)
                {
                    // Only these four text-matching operators are counted; every other operator
                    // falls through to the default branch unchecked.
                    case QueryFilterOperator.CONTAINS:
                    case QueryFilterOperator.STARTS_WITH:
                    case QueryFilterOperator.ENDS_WITH:
                    case QueryFilterOperator.LIKE:
                        // If the target and the filter condition contain more than the indicated number, the request does not execute because of excess
                        // empty strings, if there is a space or a comma after or before regardless of how many more
                        if (condition.Value?[0].Split(new[] {' ', ',', '.', ';'}).Count(w => !string.IsNullOrWhiteSpace(w)) > maxWordsPerCondition)
                        {
                            // Only the first element of Value is counted. It is split on space,
                            // comma, period and semicolon, and blank pieces are dropped, so "red,
                            // green  blue" counts 3 words and throws when the limit is 2. A null
                            // Value makes the lifted comparison false, so nothing is thrown.
                            throw new PandoraException("ExceededWordsCountInCondition", $"Filter contains a condition having more words than allowed. Maximum {maxWordsPerCondition}");
                        }

                        break;
                    default:
                        break;
                }
            }

            //now we can check the same rule for the whole given filter recursively
            if (filter.Groups != null)
            {
                foreach (var innerFilter in filter.Groups)
                {
                    CheckWordConditionsCount(innerFilter);
                }
            }
        }

        /// <summary>
        /// Returns the filter unchanged when nodeId is null or Guid.Empty, or when the widget has
        /// no navigation structure; otherwise the node condition is added by
        /// GetFilterByStructureNodeId.
        /// </summary>
        public string AppendStructureToFilter(string originalFilter, Guid widgetId, Guid? structureNodeId)
        {
            if (structureNodeId.GetValueOrDefault() == Guid.Empty)
                return originalFilter;

            var structure = _navigationRepository.GetStructure(widgetId);

            if (structure == null) return originalFilter;

            return GetFilterByStructureNodeId(originalFilter, structure, structureNodeId.GetValueOrDefault());
        }

        /// <summary>
        /// The "as" cast yields null for a missing widget or for a widget of another type, and both
        /// cases throw the same "DatasetViewIsNotFound" error. EntityTypes starts as the names of
        /// the widget's entities.
        /// </summary>
        private DataQueryRequestInfo GetRequestInfo(Guid widgetId)
        {
            _widgetCommon ??= _resolver.Get<IContentWidgetCommonService>();
            var widget = _widgetCommon.GetWidget(widgetId) as ContentWidgetList;
            if (widget == null)
            {
                throw new PandoraException("DatasetViewIsNotFound", "Dataset View is not found");
            }

            var queryInfo = new DataQueryRequestInfo
            {
                DatasetViewId = widgetId,
                DataQueryId = widget.DataQueryId,
                EntityTypes = widget.Entities.Select(e => e.Name).ToArray(),
                FilterExpression = widget.FilterExpression,
                SubjectField = widget.CalendarSubjectField,
                DescriptionField = widget.CalendarDescriptionField,
                StartDateField = widget.CalendarStartDateField,
                ShowDayView = widget.ShowDayView,
                ShowWeekView = widget.ShowWeekView,
                ShowMonthView = widget.ShowMonthView,
                CalendarDefaultView = widget.CalendarDefaultView,
                GroupByExtraDimension = widget.GroupByExtraDimension,
                ExtraDimensionImageColumn = widget.CalendarExtraDimensionImageColumn,
                ItemColorColumn = widget.CalendarItemColorColumn,
                EventIsReadOnlyColumn = widget.CalendarEventIsReadOnlyColumn,
                EventIsBackgroundColumn = widget.CalendarEventIsBackgroundColumn,
                EventIsWholeDayColumn = widget.CalendarEventIsWholeDayColumn,
                ExtraDimensionRelationColumn = widget.CalendarExtraDimensionRelation,
                EndDateField = widget.CalendarEndDateField,
                Archived = widget.Archived,
                VisibleByCondition = widget.VisibleByCondition
            };
            return queryInfo;
        }

        /// <summary>
        /// Overlays values from the request onto the info built from the widget. The widget's
        /// EntityTypes are replaced only when the request list is non-blank, e.g. "Task, Bug"
        /// becomes ["Task","Bug"]. A null ArchivedData keeps the widget's Archived value.
        /// </summary>
        private static void FillQueryInfo(DataQueryRequest dsRequest, DataQueryRequestInfo queryInfo)
        {
            queryInfo.PageSize = dsRequest.pageSize;
            queryInfo.Page = dsRequest.page;
            queryInfo.TotalCounted = dsRequest.totalCounted;
            queryInfo.OrderBy = dsRequest.GetOrderBy();
            queryInfo.Search = dsRequest.search;
            queryInfo.ForceConsiderParentFilters = dsRequest.ForceConsiderParentFilters;
            queryInfo.Filters = dsRequest.GetFilters();
            queryInfo.FiltersOperator = dsRequest.filtersOperator;
            queryInfo.Columns = dsRequest.GetColumns();
            queryInfo.StartDate = dsRequest.startDate;
            queryInfo.EndDate = dsRequest.endDate;
            queryInfo.RedFilter = dsRequest.redFilter;
            queryInfo.YellowFilter = dsRequest.yellowFilter;
            queryInfo.GreenFilter = dsRequest.greenFilter;

            if (!string.IsNullOrWhiteSpace(dsRequest.EntityTypes))
            {
                queryInfo.EntityTypes = dsRequest.EntityTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                                             .Select(e => e.Trim())
                                                             .ToArray();
            }
            queryInfo.Archived = dsRequest.ArchivedData ?? queryInfo.Archived;
        }

        /// <summary>
        /// The word-count check runs before the widget is loaded, so an oversized filter is
        /// rejected without a lookup. schemaTypeName is tested against the widget's own entity
        /// types, before FillQueryInfo can replace them with the request's list.
        /// </summary>
        public DataQueryRequestInfo GetQueryInfo(
            Guid widgetId, 
            DataQueryRequest dsRequest, 
            QueryFilterGroup userFilters, 
            string schemaTypeName = null, 
            Guid? nodeId = null)
        {
            CheckWordConditionsCount(userFilters);
            var queryInfo = GetRequestInfo(widgetId);

            if (schemaTypeName != null && !queryInfo.EntityTypes.Contains(schemaTypeName))
            {
                throw new PandoraException("NoDataSetView", "There is no DataSet View defined for Configuration Item `{0}`", schemaTypeName);
            }
            FillQueryInfo(dsRequest, queryInfo);
            queryInfo.CustomFilters = userFilters;
            // A null nodeId leaves the widget filter expression as it is.
            queryInfo.FilterExpression = AppendStructureToFilter(queryInfo.FilterExpression, widgetId, nodeId);
            return queryInfo;
        }

        /// <summary>
        /// Unlike the other overload, this one returns null when the widget has no navigation
        /// structure. It skips the word-count check and leaves CustomFilters unset.
        /// </summary>
        public DataQueryRequestInfo GetQueryInfo(Guid widgetId, DataQueryRequest dsRequest, Guid nodeId)
        {
            var structure = _navigationRepository.GetStructure(widgetId);

            if (structure == null)
            {
                return null;
            }

            var queryInfo = GetRequestInfo(widgetId);
            FillQueryInfo(dsRequest, queryInfo);
            queryInfo.FilterExpression = GetFilterByStructureNodeId(queryInfo.FilterExpression, structure, nodeId);
            return queryInfo;
        } 

        /// <summary>
        /// Selecting the structure's root node adds no condition. It only wraps a non-blank filter
        /// in parentheses, and a blank one comes back as it was. Any other node adds an equality on
        /// NodeExpression: "Status = 1" with node g gives "(Status = 1) and NodeExpression = 'g'",
        /// and a blank filter gives "NodeExpression = 'g'".
        /// </summary>
        private static string GetFilterByStructureNodeId(string originalFilterExpression, NavigationStructure structure, Guid nodeId)
        {
            var applyRootNodeCondition = structure.Id == nodeId;

            return string.IsNullOrWhiteSpace(originalFilterExpression)
                ? (applyRootNodeCondition ?
                        originalFilterExpression
                        : $"{structure.NodeExpression} = '{nodeId}'")
                : (applyRootNodeCondition ?
                    $"({originalFilterExpression})" :
                    $"({originalFilterExpression}) and {structure.NodeExpression} = '{nodeId}'");
        }
    }
}
