/*
 * Before a widget template is saved, writes one fresh Tag GUID to every widget that uses this
 * template and has UsedInTypePDRContentWidgetTypeEmail set, then runs the base save.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetTemplateBehavior : CommonSolutionBuilderBehavior<ContentWidgetTemplateRecord>
    {
        public ContentWidgetTemplateBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
        }
        
        public override void OnSaving(ContentWidgetTemplateRecord dbRecord, BehaviorActionContext context)
        {
            var dbProvider = DependencyResolver.Get<IDbProvider>();
            // change Tag for e-mail ContentWidgets of this template - widget becomes modified
            dbProvider.Update("PDRContentWidgetClassBase", "Tag", $"'{Guid.NewGuid()}' as Tag",
                $"Template='{dbRecord.ContentWidgetTemplateBase.Id}' AND UsedInTypePDRContentWidgetTypeEmail IS NOT NULL");

            // The base save runs only after the tag update. The GUID is created once per call, so
            // all the matched widgets get the same new Tag.
            base.OnSaving(dbRecord, context);
        }
    }
}
