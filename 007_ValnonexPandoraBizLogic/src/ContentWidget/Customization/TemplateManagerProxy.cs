/*
 * Implements the template manager interface by routing each call to the mode-specific manager that
 * TemplateFunctions.GetTemplateManager returns for the template id. Template operations go through
 * that manager, while GetOriginal, RemoveCacheEntry and ClearCache call TemplateFunctions directly
 * without choosing a mode. When no manager is returned, the ?. operator makes the value-returning
 * methods give null and the void methods do nothing.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerProxy : ITemplateManager
    {
        private readonly TemplateFunctions _templateFunctions;

        /// <summary>
        /// TemplateFunctions is activated once through the resolver and kept for the proxy's
        /// lifetime. The cast throws if the resolver returns an object of another type.
        /// </summary>
        public TemplateManagerProxy(IDependencyResolver resolver)
        {
            _templateFunctions = (TemplateFunctions) resolver.Activate(typeof (TemplateFunctions));
        }

        public ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo templateInfo)
        {
            // Update is the only call that also passes the template itself to GetTemplateManager,
            // along with its id.
            return _templateFunctions.GetTemplateManager(templateInfo.Id, templateInfo)?.Update(templateInfo);
        }

        public ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            return _templateFunctions.GetTemplateManager(template.Id)?.Publish(template);
        }

        public ContentWidgetTemplateInfo DeletePersonalization(Guid id)
        {
            return _templateFunctions.GetTemplateManager(id)?.DeletePersonalization(id);
        }

        public ContentWidgetTemplateInfo DeleteCustomization(Guid id)
        {
            return _templateFunctions.GetTemplateManager(id)?.DeleteCustomization(id);
        }

        public ContentWidgetTemplateInfo Get(Guid templateId)
        {
            return _templateFunctions.GetTemplateManager(templateId)?.Get(templateId);
        }

        public ContentWidgetTemplateInfo GetOriginal(Guid templateId)
        {
            return _templateFunctions.GetOriginal(templateId);
        }

        public DataDescriptor BuildDataDescriptor(Guid templateId, string rootPath, string alias)
        {
            return _templateFunctions.GetTemplateManager(templateId)?.BuildDataDescriptor(templateId, rootPath, alias);
        }

        /// <summary>
        /// The widget's Template must be non-null, because its Id is read before the ?. check
        /// applies.
        /// </summary>
        public void Transform(ContentWidgetBase widget)
        {
            _templateFunctions.GetTemplateManager(widget.Template.Id)?.Transform(widget);
        }

        public void CustomizeDataModelOnly(ContentWidgetBase widget)
        {
            _templateFunctions.GetTemplateManager(widget.Template.Id)?.CustomizeDataModelOnly(widget);
        }

        public void PersonalizeDataModelOnly(ContentWidgetBase widget)
        {
            _templateFunctions.GetTemplateManager(widget.Template.Id)?.PersonalizeDataModelOnly(widget);
        }

        public void RemoveCacheEntry(Guid templateId)
        {
            _templateFunctions.RemoveCacheEntry(templateId);
        }

        public void ClearCache()
        {
            _templateFunctions.ClearCache();
        }
    }
}
