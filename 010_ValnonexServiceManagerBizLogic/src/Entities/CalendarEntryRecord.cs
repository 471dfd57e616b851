/*
 * Exposes the calendar entry fragment, fetched by type from the inherited adapter each time the
 * property is read.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class CalendarEntryRecord : DbRecord
    {
        public CalendarEntryBaseFragment CalendarEntryBase
        {
            get { return Adapter.GetFragment<CalendarEntryBaseFragment>(); }
        }
    }
}
