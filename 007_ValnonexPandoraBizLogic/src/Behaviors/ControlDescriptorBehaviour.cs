/*
 * Manages control descriptors whose dialog payload marks a custom template. For those, a content
 * widget fragment with a new template is attached to the record and named after the descriptor. On
 * later saves, the existing fragment is only renamed. After every save, several caches are
 * refreshed in turn: the descriptor cache, the controls cache, then widget tags, widget caches and
 * the template cache. This makes every widget read as changed.
 */
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Pandora.Persistence.Contracts;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer.Command;
using System;
using System.Data;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ControlDescriptorBehaviour : CommonSolutionBuilderBehavior<ControlDescriptorRecord>
    {
        private readonly IDependencyResolver _dependencyResolver;

        public ControlDescriptorBehaviour(IDependencyResolver dependencyResolver)
            : base(dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public override void OnAdding(ControlDescriptorRecord dbRecord, BehaviorActionContext context)
        {
            // CustomTemplate and Name are both read from the dialog's raw JSON, under
            // PDRControlDescriptorClassBase.
            if (HasCustomTemplate(context))
            {
                InitTemplate(dbRecord, GetControlDescriptorName(context));
            }

            base.OnAdding(dbRecord, context);
        }

        public override void OnSaving(ControlDescriptorRecord dbRecord, BehaviorActionContext context)
        {
            var repository = _dependencyResolver.Get<IControlDescriptorRepository>();
            var spsRecord = dbRecord.Adapter.Source as talnerex.SPS.DataLayer.SPSObject;

            // The fragment count tells apart a first custom-template save, which creates the
            // fragment and template, from later saves, which only copy the current name.
            var hasTemplate = spsRecord.GetFragmentCount("PDRContentWidgetClassBase") > 0;

            if (HasCustomTemplate(context))
            {
                var name = GetControlDescriptorName(context);

                if (!hasTemplate)
                {
                    InitTemplate(dbRecord, name);
                }
                else
                {
                    dbRecord.ContentWidgetBase.Name = name;
                }
            }
            base.OnSaving(dbRecord, context);
        }

        /// <summary>
        /// The descriptor cache is cleared and the controls cache rebuilt before the base OnSaved.
        /// The base call is followed by a direct SQL update that gives every widget a new Tag, and
        /// then by a full widget cache clear.
        /// </summary>
        public override void OnSaved(ControlDescriptorRecord dbRecord, BehaviorActionContext context)
        {
            var descriptorService = _dependencyResolver.Get<IControlDescriptorService>();
            descriptorService.ClearCache();
            var builder = _dependencyResolver.Get<IDataDescriptorBuilder>();
            builder.UpdateControlsCache();
            base.OnSaved(dbRecord, context);
            // change Tag for all ContentWidgets - widget become to modify
            DirectDbCommand.ExecuteNonQuery("Update PDRContentWidgetClassBase set Tag = NEWID()");
            ClearWidgetCache();
        }

        /// <summary>
        /// Adds a new PDRContentWidgetClassBase fragment to the underlying record, then writes the
        /// name. It then creates a template from a fresh TemplateInfo's DataModelExtention and
        /// links the returned template to the widget base.
        /// </summary>
        private void InitTemplate(ControlDescriptorRecord dbRecord, string name)
        {
            var record = dbRecord.Adapter.Source as talnerex.SPS.DataLayer.SPSObject;
            DataRow fragment = record.CreateFragment("PDRContentWidgetClassBase");
            record.AddFragment("PDRContentWidgetClassBase", fragment);

            dbRecord.ContentWidgetBase.Name = name;

            var templateInfo = new TemplateInfo();
            var template = _dependencyResolver.Get<IContentWidgetTemplateRepository>().AddNewTemplate(templateInfo.DataModelExtention);
            dbRecord.ContentWidgetBase.Template = template;
        }

        /// <summary>
        /// With no id, all widget caches are cleared and ClearWidgetEtags is invoked with null; a
        /// null delegate is skipped. The template cache is cleared in both cases. OnSaved always
        /// calls this without an id.
        /// </summary>
        private void ClearWidgetCache(Guid? widgetId = null)
        {
            var service = _dependencyResolver.Get<IContentWidgetCommonService>();

            if (widgetId.HasValue)
            {
                service.ClearWidgetsCache(new[] { widgetId.Value });
            }
            else
            {
                service.ClearWidgetsCache();
            }

            service?.ClearWidgetEtags?.Invoke(widgetId);

            var templateService = _dependencyResolver.Get<IContentWidgetTemplateService>();
            templateService.ClearTemplateCache();
        }

        /// <summary>
        /// Returns the JSON value at PDRControlDescriptorClassBase.CustomTemplate converted to
        /// bool. The context is expected to be a DialogActionContext holding RawData.
        /// </summary>
        private bool HasCustomTemplate(BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            JObject json = JObject.Parse(dialogContext.RawData);

            return (bool) json.SelectToken("PDRControlDescriptorClassBase.CustomTemplate");
        }

        private string GetControlDescriptorName(BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            JObject json = JObject.Parse(dialogContext.RawData);

            return json.SelectToken("PDRControlDescriptorClassBase.Name").ToString();
        }
    }
}
