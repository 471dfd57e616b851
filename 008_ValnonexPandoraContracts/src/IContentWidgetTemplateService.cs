using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Template;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Template operations: reading, transforming, publishing, caching and expression lookup. It
    /// inherits template localization.
    /// </summary>
    public interface IContentWidgetTemplateService : IContentWidgetTemplateLocalization
    {
        /// <summary>
        /// Get structural information about content widget template
        /// </summary>
        /// <param name="widgetTemplateId"></param>
        /// <returns>ContentWidgetTemplate object with Layout member as array of 1 (not full info)</returns>
        ContentWidgetTemplateInfo GetContentWidgetTemplate(Guid widgetTemplateId);

        /// <summary>
        /// Fills all structural Info fields
        /// </summary>
        /// <param name="widget"></param>
        void Transform(ContentWidgetBase widget);

        /// <summary>
        /// Fills DataModel field
        /// </summary>
        void CustomizeDataModelOnly(ContentWidgetBase widget);

        /// <summary>
        /// Fills PersonalDataModelOnly field
        /// </summary>
        void PersonalizeDataModelOnly(ContentWidgetBase widget);

        /// <summary>
        /// Saves the template and returns the stored instance, which callers should use afterwards.
        /// </summary>
        ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template);

        /// <summary>
        /// Publishes the template and returns the resulting instance.
        /// </summary>
        ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template);

        /// <summary>
        /// Get DataDescriptor structure for specified widget template
        /// </summary>
        /// <param name="widgetTemplateId">Specified widget template id</param>
        /// <param name="rootPath"></param>
        /// <param name="alias"></param>
        /// <returns>DataDescriptor structure</returns>
        DataDescriptor GetDataInfo(Guid widgetTemplateId, string rootPath, string alias);

        /// <summary>
        /// Deletes the personalization data from content widget template
        /// </summary>
        /// <param name="widgetId">Content widget id</param>
        ContentWidgetTemplateInfo DeletePersonalization(Guid widgetId);

        /// <summary>
        /// Deletes the customization data from content widget template
        /// </summary>
        /// <param name="widgetId"></param>
        /// <returns></returns>
        ContentWidgetTemplateInfo DeleteCustomization(Guid widgetId);

        /// <summary>
        /// Updates the SubmitData for ControlTypeName=Submit for all controls in widget template. Use for DialogActions like Save or Save and close
        /// Will ignore all DataModel customizations
        /// Used in PWE script editor on save only
        /// </summary>
        /// <param name="templateId">ContentWidgetTemplate Id</param>
        /// <param name="serviceOperationId">New ServiceOperationId</param>
        /// <param name="oldServiceOperationId">old ServiceOperationId to replace on new</param>
        /// <param name="isWorkflow">true for worklow templates</param>
        void UpdateSubmitData(Guid templateId, Guid serviceOperationId);
        /// <summary>
        /// Replaces oldServiceOperationId with serviceOperationId in submit controls; isWorkflow
        /// defaults to false for non workflow templates.
        /// </summary>
        void UpdateSubmitData(Guid templateId, Guid serviceOperationId, Guid oldServiceOperationId, bool isWorkflow = false);

        /// <summary>
        /// Updates data definition only
        /// </summary>
        /// <param name="templateId">ContentWidgetTemplateId</param>
        /// <param name="dataDefinition">New data definition in string format</param>
        void UpdateDataDefinition(Guid templateId, string dataDefinition);

        /// <summary>
        /// Removes the template from cache.
        /// </summary>
        /// <param name="widgetTemplateId">The widget template id.</param>
        void RemoveTemplateFromCache(Guid widgetTemplateId);

        /// <summary>
        /// Clear all ContentWidgetTemplateDefinition cache
        /// </summary>
        void ClearTemplateCache();

        /// <summary>
        /// Returns expression and permission status  (with property SecurityModuleCounter) - according <paramref name="controlPath"/>
        /// </summary>
        /// <param name="templateId">widget template id</param>
        /// <param name="controlPath">control path</param>
        /// <returns>(returns expression and permission status)</returns>
        (string expression, bool allowProcessed) GetParametrizedExpression(Guid templateId, ContentWidgetViewControlPath controlPath);

        /// <summary>
        /// Checks whether the parametrized expression has reset filter permissions checked
        /// </summary>
        /// <param name="templateId">widget template id</param>
        /// <param name="controlPath">control path</param>
        /// <param name="permissionPropertyPath">property path to read permission - can be permission property without namespace path</param>
        /// <returns></returns>
        bool CheckParametrizedExpressionPermission(Guid templateId, ContentWidgetViewControlPath controlPath, string permissionPropertyPath = "allow-reset-filter");
    }
}
