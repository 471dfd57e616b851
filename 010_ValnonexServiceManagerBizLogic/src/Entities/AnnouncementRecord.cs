/*
 * Wraps an announcement with its single fragment, fetched by type from the inherited adapter on
 * each read.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class AnnouncementRecord : DbRecord
    {
        public AnnouncementBaseFragment AnnouncementBase
        {
            get { return Adapter.GetFragment<AnnouncementBaseFragment>(); }
        }
    }
}
