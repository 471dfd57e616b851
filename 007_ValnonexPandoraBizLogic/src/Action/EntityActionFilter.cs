/*
 * Implements the action filter by returning every action in the repository, ignoring the context
 * apart from requiring one.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Action
{
    public class EntityActionFilter : IActionFilter
    {
        public IEntityActionRepository Repository { get; set; }

        public EntityActionFilter(IEntityActionRepository repository)
        {
            Repository = repository;
        }

        public ActionInfo[] GetActions(ActionsContext context)
        {
            // Any context that is not an EntityActionsContext becomes null here, and
            // Guard.NullArgument then rejects it.
            return GetActions(context as EntityActionsContext);
        }

        private EntityActionInfo[] GetActions(EntityActionsContext context)
        {
            Guard.NullArgument(context, nameof(context));

            return Repository.GetActions().ToArray();
        }
    }
}
