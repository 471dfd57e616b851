/*
 * Landing page widget behavior. Besides the inherited content widget rules, it acts only on
 * removal, where it updates navigation items that reference the removed page.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;


namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetLandingPageBehavior : ContentWidgetBaseBehavior<ContentWidgetLandingPageRecord>
    {
        public ContentWidgetLandingPageBehavior(IDependencyResolver resolver)
            : base(resolver)
        {
        }

        public override void OnRemoving(ContentWidgetLandingPageRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);

            // After the base removal logic, navigation item rows whose Widget is this page and
            // whose ImplementationType is 'L' are passed with 'N' as the new ImplementationType.
            UpdateReferencingEntityTable("PDRNavigationItemType", "PDRNavigationItemClassBase",
                new System.Collections.Generic.Dictionary<string, object>{ { "ImplementationType", "N" } },
                $"Widget = '{dbRecord.ContentWidgetBase.Id}' AND ImplementationType = 'L'");
        }
    }
}
