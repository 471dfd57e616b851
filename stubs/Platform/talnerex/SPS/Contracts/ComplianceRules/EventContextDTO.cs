// Stand-in for the application platform: the events raised for one compliance rule.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.Contracts.ComplianceRules
{
    public class EventContextDTO
    {
        public EventContextDTO(Guid ruleObjectId)
        {
            RuleObjectId = ruleObjectId;
        }

        public Guid RuleObjectId { get; }

        public List<EventItem> Items { get; } = new List<EventItem>();
    }
}
