/*
 * Keeps list widgets and their caches in step with changes to a template's views. Adding or
 * removing a view, when the context is a TemplateActionContext for a grid widget, sets a mode flag
 * column on that widget's list row to 1 or 0 and clears its cache. Saving a view first checks the
 * email subject of email-descriptor views, then writes a new Tag to every widget built on the
 * view's template, then runs the base save.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetTemplateViewBehaviour : CommonSolutionBuilderBehavior<ContentWidgetTemplateViewRecord>
    {
        private readonly IDependencyResolver _resolver;

        public ContentWidgetTemplateViewBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _resolver = dependencyResolver;
        }

        public override void OnAdding(ContentWidgetTemplateViewRecord dbRecord, BehaviorActionContext aContext)
        {
            // Only a TemplateActionContext carries the widget id and type. Other contexts, and
            // non-grid widgets, skip the mode update but still reach the base OnAdding.
            var context = aContext as TemplateActionContext;
            if (context != null)
            {
                if (context.WidgetType == ContentWidgetType.Grid)
                {
                    UpdateMode(context.WidgetId, dbRecord.View.Type, 1);
                }
            }

            base.OnAdding(dbRecord, aContext);
        }

        public override void OnSaving(ContentWidgetTemplateViewRecord dbRecord, BehaviorActionContext context)
        {
            // The subject check comes before the Tag update, so a view without a subject throws
            // before any widget rows are changed.
            ValidateEmailDescriptorTemplate(dbRecord);

            var dbProvider = _resolver.Get<IDbProvider>();
            // change Tag for ContentWidgets of this template - widget becomes modified
            dbProvider.Update("PDRContentWidgetClassBase", "Tag", $"'{Guid.NewGuid()}' as Tag",
                $"Template='{dbRecord.View.Template}'");
            base.OnSaving(dbRecord, context);
        }

        public override void OnRemoving(ContentWidgetTemplateViewRecord dbRecord, BehaviorActionContext aContext)
        {
            var context = aContext as TemplateActionContext;
            if (context != null)
            {
                if (context.WidgetType == ContentWidgetType.Grid)
                {
                    UpdateMode(context.WidgetId, dbRecord.View.Type, 0);
                }
            }

            base.OnRemoving(dbRecord, aContext);
        }

        /// <summary>
        /// isAdding is written into the column as a literal number. For example, type 2 with
        /// isAdding 1 sets isTileModeEnabled = 1 on the PDRContentWidgetClassList row whose
        /// Expression-ObjectID is widgetId. Types other than 1 and 2 give no field, so neither the
        /// update nor the cache clear happens.
        /// </summary>
        private void UpdateMode(Guid widgetId, int type, int isAdding)
        {
            var field = GetFieldByType(type);
            if (field != null)
            {
                // The array holds exactly one field, so the two joins produce a single column name
                // and a single "value as column" expression.
                var matches = (new[] {field})
                    .Select(s => (column: s, expression: $"{isAdding} as {s}")).ToArray();

                if (matches.Length > 0)
                {
                    var dbProvider = _resolver.Get<IDbProvider>();
                    dbProvider.Update("PDRContentWidgetClassList",
                        string.Join(",", matches.Select(s => s.column)),
                        string.Join(", ", matches.Select(s => s.expression)),
                        $"[Expression-ObjectID] = '{widgetId}'"

                    );
                    // The cache is cleared only after the update, so the next read of the widget
                    // picks up the new mode value.
                    var contentWidgetCommonService = _resolver.Get<IContentWidgetCommonService>();
                    contentWidgetCommonService.ClearWidgetsCache(new[] { widgetId });
                }
            }
        }
        
        
        /// <summary>
        /// The check applies only to non-null email-descriptor views whose Content is set. If the
        /// layout JSON has no data-subject property, the view passes. If data-subject is present
        /// but null, empty or whitespace, the save throws.
        /// </summary>
        private void ValidateEmailDescriptorTemplate(ContentWidgetTemplateViewRecord dbRecord)
        {
            if (dbRecord != null && dbRecord.View.Type == (int)ContentWidgetType.EmailDescriptor)
            {
                if (dbRecord.View.Content != null)
                {
                    var layoutItem = dbRecord.View.Content.FromJson<LayoutItem>();
                    var subjectLayoutItem = layoutItem.Properties.FirstOrDefault(p => 
                        string.Compare(p.Name, "data-subject", StringComparison.InvariantCulture) == 0);
            
                    if (subjectLayoutItem != null)
                    {
                        if (string.IsNullOrWhiteSpace(subjectLayoutItem.Value?.ToString() ?? ""))
                        {
                            throw new Valnonex.Common.PandoraException("EmailSubjectIsNotSet", "`Subject` is not set");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps view type 1 to isListModeEnabled and type 2 to isTileModeEnabled; any other type
        /// returns null.
        /// </summary>
        private static string GetFieldByType(int type)
        {
            switch (type)
            {
                case 1:
                    return "isListModeEnabled";
                case 2:
                    return "isTileModeEnabled";
            }

            return null;
        }
    }
}
