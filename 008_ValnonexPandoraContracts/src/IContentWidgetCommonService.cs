using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Template;
using Valnonex.Pandora.Contracts.DataQuery;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Widget service that adds data loading, data source paging, lookup by application or entity,
    /// cache clearing and copying on top of IContentWidgetService.
    /// </summary>
    public interface IContentWidgetCommonService : IContentWidgetService
    {
        /// <summary>
        /// Return Widget instance object without transformation and do not include layout
        /// </summary>
        /// <param name="widgetId"></param>
        /// <returns></returns>
        ContentWidgetBase GetMobileWidget(Guid widgetId);

        /// <summary>
        /// Gets the widget data.
        /// </summary>
        /// <param name="widgetId">widget id (data model from template returned)</param>
        /// <param name="objectId">object id (data returned)</param>
        /// <param name="alias">alias</param>
        /// <param name="archived"></param>
        /// <param name="loadLocalization">gets a value indicating whether whethers the localization should be loaded in the same service call</param>
        /// <param name="context">optional context values passed as parameters to Valnonex.Pandora.Contracts.Action.ActionClickInfo</param>
        /// <returns>WidgetData</returns>
        MinimalEntity GetData(Guid widgetId, Guid objectId, string alias, bool archived, bool loadLocalization, Dictionary<string, object> context);
        /// <summary>
        /// Provides call to IContentWidgetTemplateService.GetDataSourceData
        /// that in addition to templateId returns a data tree.
        /// </summary>
        /// <param name="widgetId">id of the widget</param>
        /// <param name="sourceId">id of the DataSource</param>
        /// <param name="alias"></param>
        /// <param name="filterParameters"></param>
        /// <param name="orderBy">optional order expression</param>
        /// <param name="totalCount">total count</param>
        /// <param name="page">optional page number start with 1</param>
        /// <param name="pageSize">optional page size</param>
        /// <returns>Service response</returns>
        /// <remarks>
        /// By default for list-widget with list-area the alias will be get from the first ContentWidgetData-Control.        
        /// </remarks>
        MinimalEntity GetDataSourceData(Guid widgetId, Guid sourceId, string alias, QueryFilterParameter[] filterParameters, string orderBy, out int totalCount, int? page, int? pageSize);
        /// <summary>
        /// Provides call to IContentWidgetTemplateService.GetDataSourceData
        /// that in addition to templateId returns a data tree.
        /// </summary>
        /// <param name="widgetId">id of the widget</param>
        /// <param name="filter">filterExpresion</param>
        /// <param name="alias">optional alias from DataDescriptor</param>
        /// <param name="orderBy">orderBy expression</param>
        /// <param name="totalCount">total count</param>
        /// <param name="page">optional page number start with 1</param>
        /// <param name="pageSize">optional page size</param>
        /// <returns></returns>
        /// <remarks>
        /// By default for list-widget with list-area the alias will be get from the first ContentWidgetData-Control.        
        /// </remarks>
        MinimalEntity GetDataSourceData(Guid widgetId, string filter, string alias, string orderBy, out int totalCount, int? page, int? pageSize);
        /// <summary>
        /// Retrieve lightweight ContentWidgetInfo instances for all widgets
        /// </summary>
        /// <returns>Array of lightweight ContentWidgetInfo objects</returns>
        ContentWidgetInfo[] GetWidgets();
        /// <summary>
        /// Retrieve lightweight ContentWidgetInfo instances for all widgets for given ApplicationCode and EntityName
        /// </summary>
        /// <returns>Array of lightweight ContentWidgetInfo objects</returns>
        /// <param name="entityName">EntityName</param>
        /// <param name="applicationCode">ApplicationCode</param>
        ContentWidgetInfo[] GetWidgets(string entityName, string applicationCode);
        /// <summary>
        /// Retrieve lightweight ContentWidgetInfo instances for all widgets for given ApplicationCode
        /// </summary>
        /// <returns>Array of lightweight ContentWidgetInfo objects</returns>
        /// <param name="applicationCode">ApplicationCode</param>
        ContentWidgetInfo[] GetWidgets(string applicationCode);
        /// <summary>
        /// Get widgets by widget type.
        /// </summary>
        /// <param name="widgetType">Widget type.</param>
        /// <returns>Widget</returns>
        ContentWidgetBase[] GetWidgetsByType(ContentWidgetType widgetType);
        /// <summary>
        /// Clears cache for widget of some type
        /// </summary>
        /// <param name="widgetType">widget type</param>
        void ClearWidgetsCache(ContentWidgetType widgetType);
        /// <summary>
        /// Clears cache for selected widgets
        /// </summary>
        /// <param name="widgetIds">widget ids</param>
        /// <returns>Ids of widget cleared from cache</returns>
        Guid[] ClearWidgetsCache(Guid[] widgetIds);
        /// <summary>
        /// Cache cleaner.
        /// </summary>
        void ClearWidgetsCache();
        /// <summary>
        /// Cache cleaner
        /// </summary>
        /// <param name="viewIds">View Ids</param>
        /// <returns>Ids of widget cleared from cache</returns>
        Guid[] ClearWidgetsCacheByViews(Guid[] viewIds);
        /// <summary>
        /// Cache cleaner  by EntityName
        /// </summary>
        /// <param name="entityName">entity name</param>
        void ClearWidgetsCacheByEntity(string entityName);
        /// <summary>
        /// delegate to clear Ui etag in client cache
        /// </summary>
        Action<Guid?> ClearWidgetEtags { get; set; }
        /// <summary>
        /// adds application ownership information (CreatedByApplication property) needed in case of using of ApplicationOwned flag in data definitions included in wigdet template data model and describing which application created which object
        /// </summary>
        /// <param name="requiredDataInfo">DataDefinitionses</param>
        void AddOwnershipRequiredAttributes(DataDescriptor requiredDataInfo);
        /// <summary>
        /// Copies the entity.
        /// </summary>
        /// <returns>The new object id.</returns>
        /// <param name="widgetId">Widget identifier.</param>
        /// <param name="name">Object name.</param>
        /// <param name="typeName">Object type name.</param>
        /// <param name="isCopyAudience">If set to <c>true</c> use Group/User of the Viewer to create the new object, if <c>false</c> - to take the audience from the source object.</param>
        /// <param name="isDisableOriginal">If set to <c>true</c> then create a copy and set the original disabled.</param>
        /// <param name="priority"></param>
        ObjectInfo Copy(Guid widgetId, string name, string typeName, bool isCopyAudience, bool isDisableOriginal, int priority);
        /// <summary>
        /// Checks the widget for application matching the parameters and return the matching status (or ending the path if the requirement are met)
        /// </summary>
        /// <param name="entityName">EntityName</param>
        /// <param name="applicationCode">ApplicationCode</param>
        /// <param name="dialogType">Dialog identifier</param>
        /// <returns>Matching status (or ending the path if the requirement are met)</returns>
        string CheckWidgetForApplication(string entityName, string applicationCode, int? dialogType);

        /// <summary>
        /// Merges the global and personal widget customizations.
        /// </summary>
        /// <param name="widgetId"></param>
        void MergeCustomizations(Guid widgetId);

        /// <summary>
        /// Returns the filter template of one data source of the widget, selected by widget id and
        /// source id.
        /// </summary>
        SourceFilter GetFilterTemplateDetails(Guid widgetId, Guid sourceId);

        /// <summary>
        /// Builds the filter expression for the control at filterPath; allowFilterExpression
        /// defaults to true, so callers must pass false explicitly to change that behaviour.
        /// </summary>
        string GetFilterExpression(ContentWidgetViewControlPath filterPath, bool allowFilterExpression = true);
    }
}
