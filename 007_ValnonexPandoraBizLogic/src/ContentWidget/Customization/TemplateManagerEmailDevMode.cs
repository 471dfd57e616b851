/*
 * Email template manager for development mode: it marks a template as system, then runs the normal
 * email update.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerEmailDevMode : TemplateManagerEmail
    {
        /// <summary>
        /// SetSystem runs first so that its change is part of what base.Update validates and saves.
        /// </summary>
        public override ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template)
        {
            //prepare
            Functions.SetSystem(template);
            return base.Update(template);
        }

        public override ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            throw new NotImplementedException();
        }
    }
}
