using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// The business behavior for <see cref="ApplicationItemRecord"/>
    /// </summary>
    public class ApplicationBehavior : CommonSolutionBuilderBehavior<ApplicationItemRecord>
    {
        private readonly IDependencyResolver _dependencyResolver;

        /// <summary>
        /// Creates the behavior instance
        /// </summary>
        /// <param name="dependencyResolver">the object resolver</param>
        public ApplicationBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// the action is invoked after the item has been modified in DB
        /// it also clears the cache for applications
        /// </summary>
        /// <param name="dbRecord">the record saved in DB</param>
        /// <param name="context">the request context</param>
        public override void OnModified(ApplicationItemRecord dbRecord, BehaviorActionContext context)
        {
            // The cache is cleared before the base hook runs, so it is cleared even if the base
            // hook then throws.
            _dependencyResolver.Get<IApplicationService>().ClearCache();
            base.OnModified(dbRecord, context);
        }
    }
}
