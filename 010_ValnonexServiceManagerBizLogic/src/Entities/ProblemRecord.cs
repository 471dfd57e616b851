/*
 * Extends the activity record with the problem fragment, which adds nothing beyond its table
 * binding.
 */
namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ProblemRecord : ActivityBaseRecord
    {
        public ActivityProblemFragment ActivityProblem
        {
            get { return Adapter.GetFragment<ActivityProblemFragment>(); }
        }
    }
}
