// Stand-in for the application platform: one object a compliance rule event is raised for.
using System;

namespace talnerex.SPS.Contracts.ComplianceRules
{
    public class EventItem
    {
        public EventItem(Guid typeId, Guid objectId, DateTime occurredUtc, string data)
        {
            TypeId = typeId;
            ObjectId = objectId;
            OccurredUtc = occurredUtc;
            Data = data;
        }

        public Guid TypeId { get; }
        public Guid ObjectId { get; }
        public DateTime OccurredUtc { get; }
        public string Data { get; }
    }
}
