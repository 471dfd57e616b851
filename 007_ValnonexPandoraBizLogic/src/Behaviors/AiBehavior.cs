/*
 * Behaviors for AI function and AI service provider records that clear the action service cache
 * after each add, modify or remove of such a record. Removing an AI function also deletes the
 * execution rows that point at it.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;
using Valnonex.DataLayer.Persistence;
using Valnonex.Persistence;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class AiCommonBehavior<TRecord> : GenericEntityBehavior<TRecord>
        where TRecord : DbRecord
    {
        /// <summary>
        /// Services are fetched from this resolver at each event rather than once in the
        /// constructor.
        /// </summary>
        protected readonly IDependencyResolver Resolver;

        public AiCommonBehavior(IDependencyResolver resolver) => Resolver = resolver;

        public override void OnAdded(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
            // The cache is cleared only after the base handler has run without throwing, and the
            // same holds for modify and remove.
            ClearActionCache();
        }

        public override void OnModified(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            ClearActionCache();
        }

        public override void OnRemoved(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoved(dbRecord, context);
            ClearActionCache();
        }

        private void ClearActionCache() => Resolver.Get<IActionService>().ClearCache();
    }

    public class AiFunctionBehavior : AiCommonBehavior<AIFunctionRecord>
    {
        public AiFunctionBehavior(IDependencyResolver resolver) : base(resolver)
        { }

        public override void OnRemoving(AIFunctionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);
            // The delete runs inside a BizLogicSecurityContext scope that is disposed when the
            // block ends.
            using (new BizLogicSecurityContext())
            {
                IDbProvider dbProvider = Resolver.Get<IDbProvider>();
                // This matches rows whose UsedInTypeDWPAIFunctionType column holds the removed
                // function's Id.
                dbProvider.Delete("DWPAIFunctionClassExecution", $"UsedInTypeDWPAIFunctionType = '{dbRecord.Id}'");
            }            
        }
    }

    public class AiServiceProviderBehavior : AiCommonBehavior<AIServiceProviderRecord>
    {
        public AiServiceProviderBehavior(IDependencyResolver resolver) : base(resolver)
        { }
    }
}
