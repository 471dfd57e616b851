/*
 * Holds a calendar entry's date range and holiday reference, each mapped under a string key
 * through the DbFragment adapter.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class CalendarEntryBaseFragment : DbFragment
    {
        public const string TableName = "SVMCalendarHolidayClass";

        public CalendarEntryBaseFragment()
            : base(TableName)
        { }

        /// <summary>
        /// To and From map to DateTo and DateFrom and are nullable, so either end may be open; no
        /// ordering between them is enforced here.
        /// </summary>
        public DateTime? To
        {
            get { return Adapter.GetValue<DateTime?>("DateTo"); }
            set { Adapter.SetValue("DateTo", value); }
        }

        public DateTime? From
        {
            get { return Adapter.GetValue<DateTime?>("DateFrom"); }
            set { Adapter.SetValue("DateFrom", value); }
        }

        public Guid Holiday
        {
            get { return Adapter.GetValue<Guid>("Holiday"); }
            set { Adapter.SetValue("Holiday", value); }
        }
    }
}
