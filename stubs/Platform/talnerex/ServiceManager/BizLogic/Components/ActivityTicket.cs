// Stand-in for the application platform: a ticket (SPSActivityTypeTicket object).
using System;

namespace talnerex.ServiceManager.BizLogic.Components
{
    public class ActivityTicket : ActivityTicketCommon
    {
        public ActivityTicket(Guid objectId) : base(objectId, "SPSActivityTypeTicket")
        {
        }
    }
}
