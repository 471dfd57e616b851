/*
 * Extends personalization mode with publishing and with removal of the customization layer. A
 * submitted template is diffed against both the stored original and the current customized
 * template.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerCustomizationMode : TemplateManagerPersonalizationMode
    {
        /// <summary>
        /// Order matters here. Current is prepared from the customized context before anything is
        /// saved, diffs are generated from the original and current, and the cache entry is removed
        /// before Get reads the template back.
        /// </summary>
        public override ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            TemplateFunctions.FixTemplate(template);
            //Prepare current context
            var templateContext = GetCustomized(template.Id);

            var current = Functions.PrepareTemplate(templateContext);
            //Prepare original
            var original = Functions.GetOriginal(template.Id);
            //Create UpdateInfo
            var update = Functions.CreatePublishTemplateInfo(template, original);

            //Generate Diffs
            Functions.GeneratePublishDiffs(update, template, original, current);
            //Save context
            Functions.Update(update);

            //RemoveCacheEntry
            Functions.RemoveCacheEntry(template.Id);
            return Get(template.Id);
        }

        /// <summary>
        /// Returns the customized context's Template directly, without the Personalize and
        /// PrepareTemplate steps that Get performs.
        /// </summary>
        public override ContentWidgetTemplateInfo DeleteCustomization(Guid id)
        {
            var updateInfo = Functions.DeleteCustomization(id);
            Functions.Update(updateInfo);
            Functions.RemoveCacheEntry(id);

            return GetCustomized(id).Template;
        }
    }
}
