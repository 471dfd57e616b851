/*
 * Manages templates in personalization mode, which layers personal changes over the customized
 * template. Every operation starts from GetCustomized: it loads the cached context, applies the
 * system, view and audience filtering, then applies the customization layer. Reads add Personalize
 * on top of that. Update compares the submitted template with the original, the customized state
 * and the personalized state before saving the diffs. Publishing is refused in this mode.
 */
using System;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    public class TemplateManagerPersonalizationMode : TemplateManagerBase
    {
        /// <summary>
        /// Shared by this class and TemplateManagerCustomizationMode. Customize runs last, on a
        /// context that has already been filtered by view and audience.
        /// </summary>
        protected TemplateContext GetCustomized(Guid id)
        {
            //Load ContentWidgetTemplateInfo from cache
            var templateContext = Functions.LoadFromCache(id);
            Functions.ConfigureContainerIsSystemAttribute(templateContext);
            Functions.FilterViews(templateContext);
            Functions.AudienceViewFilter(templateContext);

            Functions.Customize(templateContext);

            return templateContext;
        }

        public override ContentWidgetTemplateInfo Publish(ContentWidgetTemplateInfo template)
        {
            // Throws a PandoraException with the key CantPublish. TemplateManagerCustomizationMode
            // overrides this method.
            throw new PandoraException(true, "CantPublish", "Can't publish layout while not in customization mode");
        }
        
        public override ContentWidgetTemplateInfo Get(Guid id)
        {
            //Prepare context
            var templateContext = GetCustomized(id);

            //Make personalization
            Functions.Personalize(templateContext);

            return Functions.PrepareTemplate(templateContext);
        }

        /// <summary>
        /// Personalize runs before the widget type is set. Transform and TransformPersonalized then
        /// run in that order, so both operate on the personalized context.
        /// </summary>
        public override void Transform(ContentWidgetBase widget)
        {
            //Prepare context
            var templateContext = GetCustomized(widget.Template.Id);

            Functions.Personalize(templateContext);
            templateContext.Template.WidgetType = widget.WidgetType;
            Functions.Transform(templateContext);
            Functions.TransformPersonalized(templateContext);

            widget.Template = Functions.PrepareTransformation(templateContext);
        }

        /// <summary>
        /// Stops at the customization layer: Personalize is never called here.
        /// </summary>
        public override void CustomizeDataModelOnly(ContentWidgetBase widget)
        {
            //Prepare context
            var templateContext = GetCustomized(widget.Template.Id);

            templateContext.Template.WidgetType = widget.WidgetType;

            widget.Template = Functions.PrepareTransformationCustomizedDataModelOnly(templateContext);
        }

        public override void PersonalizeDataModelOnly(ContentWidgetBase widget)
        {
            //Prepare context
            var templateContext = GetCustomized(widget.Template.Id);
            Functions.Personalize(templateContext);
            templateContext.Template.WidgetType = widget.WidgetType;

            widget.Template = Functions.PrepareTransformationDataModelOnly(templateContext);
        }

        /// <summary>
        /// Fixes, validates and stamps the owner first. It then builds two baselines from one
        /// customized context: current without personalization and personalizedCurrent with it.
        /// GenerateDiffs receives both, alongside the original and the submitted template.
        /// </summary>
        public override ContentWidgetTemplateInfo Update(ContentWidgetTemplateInfo template)
        {
            TemplateFunctions.FixTemplate(template);
            Functions.ValidateLayout(template);
            Functions.SetOwner(template);

            //Prepare current context
            var templateContext = GetCustomized(template.Id);

            var current = Functions.PrepareTemplate(templateContext);
            //Prepare original
            var original = Functions.GetOriginal(template.Id);

            //Prepare current context for personal diff
            var templateContextCurrent = Functions.CopyContextLeaveSameViews(templateContext);
            templateContextCurrent.DataModelExtensions = templateContext.DataModelExtensions;
            templateContextCurrent.NonVisualControls = templateContext.NonVisualControls == null
                ? null
                : new LayoutItem(templateContext.NonVisualControls, true);
            Functions.Personalize(templateContextCurrent);
            var personalizedCurrent = Functions.PrepareTemplate(templateContextCurrent);

            //Create UpdateInfo
            var update = Functions.CreateUpdateTemplateInfo(template, original);

            //Generate Diffs
            Functions.GenerateDiffs(update, template, original, current, personalizedCurrent);

            //Save context
            Functions.Update(update);

            //RemoveCacheEntry
            Functions.RemoveCacheEntry(template.Id);
            return Get(template.Id);
        }

        /// <summary>
        /// Removes the personal layer, saves, and drops the cache entry. It returns the customized
        /// context's Template, without Personalize or PrepareTemplate.
        /// </summary>
        public override ContentWidgetTemplateInfo DeletePersonalization(Guid id)
        {
            var updateInfo = Functions.DeletePersonalization(id);
            Functions.Update(updateInfo);
            Functions.RemoveCacheEntry(id);

            return GetCustomized(id).Template;
        }
    }
}
