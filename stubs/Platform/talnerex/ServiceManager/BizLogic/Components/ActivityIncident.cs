// Stand-in for the application platform: an incident (SPSActivityTypeIncident object).
using System;

namespace talnerex.ServiceManager.BizLogic.Components
{
    public class ActivityIncident : ActivityTicketCommon
    {
        public ActivityIncident(Guid objectId) : base(objectId, "SPSActivityTypeIncident")
        {
        }
    }
}
