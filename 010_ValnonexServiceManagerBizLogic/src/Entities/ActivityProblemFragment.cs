/*
 * Binds the problem fragment to its table and declares no values of its own; ProblemRecord exposes
 * it.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityProblemFragment : DbFragment
    {
        public const string TableName = "SPSActivityClassGroupTicket";

        public ActivityProblemFragment()
            : base(TableName)
        { }
    }
}
