/*
 * Defines the operations each template manager mode implements: update, publish, read and widget
 * transformation. It also holds the shared TemplateFunctions helper that subclasses call for each
 * step.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public abstract class TemplateManagerBase
    {
        /// <summary>
        /// Null until Init runs. Subclass operations and BuildDataDescriptor all use it, so Init
        /// must be called before any other member.
        /// </summary>
        protected TemplateFunctions Functions;

        protected virtual CustomizationLevel CustomizationLevel => CustomizationLevel.None;

        public abstract ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template);
        public abstract ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template);
        public abstract ContentWidgetTemplateInfo Get(Guid id);

        public abstract void Transform(ContentWidgetBase widget);
        public abstract void CustomizeDataModelOnly(ContentWidgetBase widget);
        public abstract void PersonalizeDataModelOnly(ContentWidgetBase widget);

        public void Init(TemplateFunctions functions)
        {
            this.Functions = functions;
        }

        /// <summary>
        /// Modes that support removing the personal or customized layer override these two methods;
        /// other modes keep this throwing default.
        /// </summary>
        public virtual ContentWidgetTemplateInfo DeletePersonalization(Guid id)
        {
            throw new NotImplementedException();
        }

        public virtual ContentWidgetTemplateInfo DeleteCustomization(Guid id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the template through the mode's own Get, so the descriptor is built from that
        /// mode's view of the template.
        /// </summary>
        public DataDescriptor BuildDataDescriptor(Guid templateId, string rootPath, string alias)
        {
            return Functions.BuildDataDescriptor(Get(templateId), rootPath, alias);
        }
    }
}
