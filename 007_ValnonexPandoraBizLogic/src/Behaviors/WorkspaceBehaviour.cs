/*
 * Resets the workspace service cache after a workspace is added, modified or removed. In each case
 * the base hook runs first and the cache is cleared afterwards.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Persistence;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// The business behavior for Workspace entity
    /// </summary>
    public class WorkspaceBehaviour :
        GenericEntityBehavior<WorkspaceRecord>
    {
        /// <summary>
        /// Stored as given, with no null check, and used only by ClearCache.
        /// </summary>
        readonly IDependencyResolver _resolver;

        public WorkspaceBehaviour(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        public override void OnAdded(WorkspaceRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);

            ClearCache();
        }

        public override void OnModified(WorkspaceRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            ClearCache();
        }

        public override void OnRemoved(WorkspaceRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoved(dbRecord, context);

            ClearCache();
        }

        private void ClearCache()
        {
            // The service is resolved on each call, and there is no null-conditional here, so the
            // resolver must return an IWorkspaceService.
            _resolver.Get<IWorkspaceService>().ClearCache();
        }
    }
}
