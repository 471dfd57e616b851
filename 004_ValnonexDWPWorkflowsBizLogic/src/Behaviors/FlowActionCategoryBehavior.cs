/*
 * Keeps the cached flow action categories in step with stored records. After a category record is
 * added, modified or removed, the base behavior runs first and the category service's cache is
 * cleared afterwards. The service is fetched from the resolver on each change.
 */
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using System.Diagnostics;

namespace Valnonex.DWP.Workflows.BizLogic.Behaviors
{
    public class FlowActionCategoryBehavior : GenericEntityBehavior<FlowActionCategoryRecord>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDependencyResolver resolver;

        public FlowActionCategoryBehavior(IDependencyResolver resolver)
        {
            this.resolver = resolver;
        }

        public override void OnAdded(FlowActionCategoryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);

            ClearCategoriesCache();
        }

        public override void OnModified(FlowActionCategoryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            ClearCategoriesCache();
        }

        public override void OnRemoved(FlowActionCategoryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoved(dbRecord, context);

            ClearCategoriesCache();
        }

        private void ClearCategoriesCache()
        {
            // The service is resolved at call time, so the cache cleared is on whatever instance
            // the resolver returns at that moment.
            resolver.Get<IFlowActionCategoryService>().ClearCache();
        }
    }
}
