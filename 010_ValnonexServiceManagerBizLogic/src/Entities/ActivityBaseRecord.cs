/*
 * Combines an activity's fragments, each fetched by type from the inherited adapter on every read:
 * the activity base, the common base, and a multi-fragment of time-tracking entries. Change
 * request and problem records extend it.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityBaseRecord : DbRecord
    {
        public ActivityBaseFragment ActivityBase
        {
            get { return Adapter.GetFragment<ActivityBaseFragment>(); }
        }

        public CommonBaseFragment CommonBase
        {
            get { return Adapter.GetFragment<CommonBaseFragment>(); }
        }

        public DbMultiFragment<ActivityTimeTrackingFragment> ActivityTimeTracking
        {
            get { return Adapter.GetMultiFragment<ActivityTimeTrackingFragment>(); }
        }
    }
}
