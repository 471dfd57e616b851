using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// The behavior to track all modifications of the database records.
    /// </summary>
    public sealed class ConcurrencyTrackingBehavior : GenericEntityBehavior<DbRecord>
    {
        private readonly IDependencyResolver _dependencyResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrencyTrackingBehavior"/> class.
        /// </summary>
        /// <param name="dependencyResolver">The interface of the IoC container adaptor.</param>
        public ConcurrencyTrackingBehavior(IDependencyResolver dependencyResolver)
        {
            // Fails at construction on a null resolver rather than on the first edit.
            this._dependencyResolver = Guard.NullArgument(dependencyResolver, nameof(dependencyResolver));
        }

        /// <summary>
        /// Tracks database records modifications.
        /// </summary>
        /// <param name="dbRecord">The database record being modified.</param>
        /// <param name="context">The behavior context.</param>
        public override void OnModified(DbRecord dbRecord, BehaviorActionContext context)
        {
            // The base hook runs before the notice so the change is handled before others are
            // told.
            base.OnModified(dbRecord, context);
            // The current user's profile goes with the notice, so the change is tied to the user
            // who made it.
            var profile = this._dependencyResolver.Get<IPandoraUserProfile>();
            var service = this._dependencyResolver.Get<IConcurrencyTrackingService>();
            // The null guard here sits after the base call, so a null record reaches the base hook
            // first.
            service.FireNotifyObjectChanged(Guard.NullArgument(dbRecord, nameof(dbRecord)).Id, profile);
        }
    }
}
