/*
 * Declares template operations. Six members return a ContentWidgetTemplateInfo, and
 * BuildDataDescriptor returns a DataDescriptor for a template under a root path and alias. The
 * remaining members act on a widget in place or on the template cache.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Reads, changes and publishes widget templates in the current mode (customization or
    /// personalization).
    /// </summary>
    public interface ITemplateManager
    {
        ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo templateInfo);

        ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template);

        ContentWidgetTemplateInfo DeletePersonalization(Guid id);

        ContentWidgetTemplateInfo DeleteCustomization(Guid id);

        ContentWidgetTemplateInfo Get(Guid templateId);

        ContentWidgetTemplateInfo GetOriginal(Guid templateId);

        DataDescriptor BuildDataDescriptor(Guid templateId, string rootPath, string alias);

        void Transform(ContentWidgetBase widget);

        void CustomizeDataModelOnly(ContentWidgetBase widget);

        void PersonalizeDataModelOnly(ContentWidgetBase widget);

        void RemoveCacheEntry(Guid templateId);

        void ClearCache();
    }
}
