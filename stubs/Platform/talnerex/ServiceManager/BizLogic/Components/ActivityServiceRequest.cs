// Stand-in for the application platform: a service request (SPSActivityTypeServiceRequest object).
using System;

namespace talnerex.ServiceManager.BizLogic.Components
{
    public class ActivityServiceRequest : ActivityTicketCommon
    {
        public ActivityServiceRequest(Guid objectId) : base(objectId, "SPSActivityTypeServiceRequest")
        {
        }
    }
}
