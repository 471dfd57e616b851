/*
 * Manages templates in development mode, where edits go into the stored template with no
 * customization or personalization layer. Update marks the template as system, fixes and validates
 * it, builds update info against the original and saves it, then removes the cache entry and reads
 * back through Get. Publish behaves exactly like Update. Reads load from the cache and apply the
 * view and audience filters, but never call Customize or Personalize.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerDevMode : TemplateManagerBase
    {
        public override ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template)
        {
            //prepare
            Functions.SetSystem(template);
            TemplateFunctions.FixTemplate(template);
            Functions.ValidateLayout(template);
            //Prepare original
            var original = Functions.GetOriginal(template.Id);
            //Create updateInfo
            var updateInfo = Functions.CreateUpdateTemplateInfo(template, original);
            //Add empty views
            Functions.InitViewsUpdateInfo(updateInfo, template, original);
            //Genrate updates
            Functions.GenerateUpdate(updateInfo, template, original);
            //Save
            Functions.Update(updateInfo);
            //RemoveCacheEntry
            Functions.RemoveCacheEntry(template.Id);
            //Return efective
            return Get(template.Id);
        }

        /// <summary>
        /// This mode has no separate publish step, so publishing saves the template through Update.
        /// </summary>
        public override ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            return Update(template);
        }

        public override ContentWidgetTemplateInfo Get(Guid id)
        {
            var templateContext = Functions.LoadFromCache(id);
            Functions.ConfigureContainerIsSystemAttribute(templateContext);
            Functions.FilterViews(templateContext);
            Functions.AudienceViewFilter(templateContext);

            return Functions.PrepareTemplate(templateContext);
        }

        /// <summary>
        /// Unlike Get, this skips ConfigureContainerIsSystemAttribute. The widget's WidgetType is
        /// copied into the context before Functions.Transform runs, and the prepared result
        /// replaces widget.Template.
        /// </summary>
        public override void Transform(ContentWidgetBase widget)
        {
            //Prepare context
            var templateContext = Functions.LoadFromCache(widget.Template.Id);
            Functions.FilterViews(templateContext);
            Functions.AudienceViewFilter(templateContext);
            templateContext.Template.WidgetType = widget.WidgetType;
            Functions.Transform(templateContext);

            widget.Template = Functions.PrepareTransformation(templateContext);
        }

        /// <summary>
        /// Applies no view filtering and no transformation. It only sets the widget type and
        /// prepares the customized data model.
        /// </summary>
        public override void CustomizeDataModelOnly(ContentWidgetBase widget)
        {
            var templateContext = Functions.LoadFromCache(widget.Template.Id);
            templateContext.Template.WidgetType = widget.WidgetType;

            widget.Template = Functions.PrepareTransformationCustomizedDataModelOnly(templateContext);
        }

        /// <summary>
        /// Differs from CustomizeDataModelOnly in two ways: it runs Functions.Transform before
        /// preparing, and it uses the personalized data-model preparation.
        /// </summary>
        public override void PersonalizeDataModelOnly(ContentWidgetBase widget)
        {
            var templateContext = Functions.LoadFromCache(widget.Template.Id);
            templateContext.Template.WidgetType = widget.WidgetType;
            Functions.Transform(templateContext);

            widget.Template = Functions.PrepareTransformationDataModelOnly(templateContext);
        }
    }
}
