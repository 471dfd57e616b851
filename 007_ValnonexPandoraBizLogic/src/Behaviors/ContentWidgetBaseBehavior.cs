/*
 * Base save pipeline for content widgets. On add, it marks the widget as System when the user is
 * in development mode and, if no template is set, creates one from the TemplateInfo that
 * subclasses fill in InitTemplateInfo. Each save gives the widget a new Tag, runs the base save,
 * and then requires a non-empty name that no other widget uses. After a save, the cache for that
 * widget is cleared.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts.Dialog;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// Carries template settings from InitTemplateInfo to AddNewTemplate; a subclass that fills
    /// nothing passes a null DataModelExtention.
    /// </summary>
    public class TemplateInfo
    {
        public string DataModelExtention { get; set; }
    }

    public abstract class ContentWidgetBaseBehavior<T> : CommonSolutionBuilderBehavior<T>
        where T : ContentWidgetBaseRecord
    {
        protected ContentWidgetBaseBehavior(IDependencyResolver resolver)
            : base(resolver)
        {
        }

        /// <summary>
        /// The base add logic runs first, and an existing template id is kept as it is.
        /// </summary>
        public override void OnAdding(T dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            var userProfile = DependencyResolver.Get<IPandoraUserProfile>();
            dbRecord.ContentWidgetBase.System = userProfile.IsDevelopmentMode;

            if (dbRecord.ContentWidgetBase.Template == Guid.Empty)
            {
                InitTemplate(dbRecord);
            }
        }

        private void InitTemplate(T dbRecord)
        {
            var templateRepository = DependencyResolver.Get<IContentWidgetTemplateRepository>();

            var templateInfo = new TemplateInfo();
            InitTemplateInfo(dbRecord, templateInfo);
            var templateId = templateRepository.AddNewTemplate(templateInfo.DataModelExtention);
            dbRecord.ContentWidgetBase.Template = templateId;
        }

        protected virtual void InitTemplateInfo(T dbRecord, TemplateInfo templateInfo)
        {
        }

        public override void OnSaving(T dbRecord, BehaviorActionContext context)
        {
            // A fresh Tag is assigned on every save, even when nothing else changed.
            dbRecord.ContentWidgetBase.Tag = Guid.NewGuid();

            base.OnSaving(dbRecord, context);

            Validate(dbRecord);
        }

        public override void OnSaved(T dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);
            // Runs after the base saved handling and clears the cache only for this widget's id.
            ClearWidgetCache(dbRecord.Id);
        }

        private void Validate(T dbRecord)
        {
            if (string.IsNullOrEmpty(dbRecord.ContentWidgetBase.Name))
            {
                throw new PandoraException(true, "NameNotSet", "`Name` not set.");
            }

            var dbProvider = DependencyResolver.Get<IDbProvider>();
            // Looks for another widget row with the same name. Quotes in the name are doubled to
            // stay inside the SQL literal, and each found row maps to true, so an empty result
            // yields false.
            var findNotUniqueName = dbProvider.GetUnsecureData("PDRContentWidgetClassBase", "Name as Name",
                $"Name = '{dbRecord.ContentWidgetBase.Name.Replace("'", "''")}' AND [Expression-ObjectID] <> '{dbRecord.Id}'",
                _ => true).FirstOrDefault();

            if (findNotUniqueName)
            {
                throw new PandoraException(true, "NameIsBusy", "'Name' = '{0}' is busy.",
                    dbRecord.ContentWidgetBase.Name);
            }
        }

        private void ClearWidgetCache(Guid widgetId)
        {
            var cdCommonCacheService = DependencyResolver.Get<IContentWidgetCommonService>();
            cdCommonCacheService.ClearWidgetsCache(new[] { widgetId });
        }
    }
}
