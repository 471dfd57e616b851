// Stand-in for the application platform: an event about a SaaS application sent to the cloud service.
using System;

namespace Valnonex.Integration.Aurora.General
{
    public class SaaSChangeEvent
    {
        public string EventType { get; set; }

        public DateTime OccurredAt { get; set; }

        public SaasChangeEventData Data { get; set; }
    }
}
