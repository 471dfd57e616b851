/*
 * Clears the KB article management service's cache whenever a record handled here is saved or
 * removed.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
				
				{
    using Valnonex.Contracts.ServiceManagement.ServiceContracts;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;

    public class ScCategoryBehavior : GenericEntityBehavior<DbRecord>
        {
        private readonly IDependencyResolver _resolver;

        public ScCategoryBehavior(IDependencyResolver resolver)
            {
            this._resolver = resolver;
            }

        public override void OnSaved(DbRecord dbRecord, BehaviorActionContext context)
            {
            // Base handling runs first; the service is resolved anew on each call before its cache
            // is cleared, and removal below follows the same order.
            base.OnSaved(dbRecord, context);
            this._resolver.Get<IKbArticleManagementService>().ClearCache();
            }

        public override void OnRemoved(DbRecord dbRecord, BehaviorActionContext context)
            {
            base.OnRemoved(dbRecord, context);
            this._resolver.Get<IKbArticleManagementService>().ClearCache();
            }
        }
    }
