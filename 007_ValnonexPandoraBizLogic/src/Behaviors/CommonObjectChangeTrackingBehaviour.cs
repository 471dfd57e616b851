/*
 * Forwards every add, remove and modify of a DbRecord to the observers returned by
 * ISolutionBuilderChangeObserverFabric, but only when at least one registered
 * IObjectChangeTrackingInfo accepts the action context. Each hook first runs the base hook and
 * then checks IsTracked. Observers get a (new, old) pair: (record, null) for adds, (null, record)
 * for removals, and (record, context.OldValue) for modifications.
 */
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	/// <summary>
	/// Track DbRecord change. 
	/// </summary>
	public class CommonObjectChangeTrackingBehaviour : GenericEntityBehavior<DbRecord>
	{
		protected IDependencyResolver DependencyResolver { get; }

		public CommonObjectChangeTrackingBehaviour(IDependencyResolver dependencyResolver)
		{
			DependencyResolver = dependencyResolver.NullArgument(nameof(dependencyResolver));
		}

		public override void OnAdding(DbRecord dbRecord, BehaviorActionContext context)
		{
			base.OnAdding(dbRecord, context);
			if (!IsTracked(context))
				return;

			var factory = DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
			factory.ForEach(o => o.UpdateData(dbRecord, null));
		}

		public override void OnRemoving(DbRecord dbRecord, BehaviorActionContext context)
		{
			base.OnRemoving(dbRecord, context);
			if (!IsTracked(context))
				return;

			var factory = DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
			factory.ForEach(o => o.UpdateData(null, dbRecord));
		}

		public override void OnModifing(DbRecord dbRecord, BehaviorActionContext context)
		{
			base.OnModifing(dbRecord, context);
			if (!IsTracked(context))
				return;

			var factory = DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
			factory.ForEach(o => o.UpdateData(dbRecord, context.OldValue));
		}

		private bool IsTracked(BehaviorActionContext context)
		{
			// Tracking is opt-in: with no trackers registered (null or empty) the result is false,
			// and the observers are never resolved or notified.
			var factories = DependencyResolver.TryGetAll<IObjectChangeTrackingInfo>();
			if (factories != null && factories.Any(x => x.IsTracked(context)))
				return true;

			return false;
		}
	}
}
