/*
 * Manages email templates. Reads return the stored original with no filtering, customization or
 * personalization, and updates go through the email-specific view initialisation and update
 * generation.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerEmail : TemplateManagerBase
    {
        /// <summary>
        /// Returns the stored original as is. Update hands back this same result after saving.
        /// </summary>
        public override ContentWidgetTemplateInfo Get(Guid id)
        {
            return Functions.GetOriginal(id);
        }

        /// <summary>
        /// Unlike the dev-mode manager, this does not call SetSystem or FixTemplate;
        /// TemplateManagerEmailDevMode adds SetSystem before calling here. Validation runs before
        /// the original is loaded, and the cache entry is removed after saving and before the
        /// read-back.
        /// </summary>
        public override ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template)
        {
            Functions.ValidateLayout(template);
            //Prepare original
            var original = Functions.GetOriginal(template.Id);
            //Create updateInfo
            var updateInfo = Functions.CreateUpdateTemplateInfo(template, original);
            //Add empty views
            Functions.InitEmailViewsUpdateInfo(updateInfo, template, original);
            //Genrate updates
            Functions.GenerateEmailUpdate(updateInfo, template, original);
            //Save 
            Functions.Update(updateInfo);
            //RemoveCacheEntry
            Functions.RemoveCacheEntry(template.Id);
            //Return efective
            return Get(template.Id);
        }

        public override void Transform(ContentWidgetBase widget)
        {
            throw new NotImplementedException();
        }

        public override void CustomizeDataModelOnly(ContentWidgetBase widget)
        {
            throw new NotImplementedException();
        }

        public override void PersonalizeDataModelOnly(ContentWidgetBase widget)
        {
            throw new NotImplementedException();
        }

        public override ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            throw new NotImplementedException();
        }
    }
}
