/*
 * Extends the activity record with the change fragment, fetched by type from the adapter on each
 * read.
 */
namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ChangeRequestRecord : ActivityBaseRecord
    {
        public ActivityChangeFragment ActivityChange
        {
            get { return Adapter.GetFragment<ActivityChangeFragment>(); }
        }
    }
}
