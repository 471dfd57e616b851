// Stand-in for the application platform: the compliance rule engine, keeping rule states and raised events in memory.
using System;
using System.Collections.Generic;
using talnerex.SPS.Contracts.ComplianceRules;

namespace talnerex.SPS.Engines
{
    public class ComplianceRuleEngine : IComplianceRuleEventService
    {
        private readonly object _lock = new object();

        /// <summary>Rules switched off (a rule not listed is on).</summary>
        public HashSet<Guid> DisabledRules { get; } = new HashSet<Guid>();

        /// <summary>Every enable/disable in order, as "Enable:id" / "Disable:id".</summary>
        public List<string> RuleChanges { get; } = new List<string>();

        /// <summary>Events accepted for rules that are on.</summary>
        public List<EventContextDTO> Events { get; } = new List<EventContextDTO>();

        public void RegisterEvent(EventContextDTO context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            lock (_lock)
                if (!DisabledRules.Contains(context.RuleObjectId)) Events.Add(context);
        }

        public void EnableRule(Guid ruleObjectId)
        {
            lock (_lock) { DisabledRules.Remove(ruleObjectId); RuleChanges.Add("Enable:" + ruleObjectId); }
        }

        public void DisableRule(Guid ruleObjectId)
        {
            lock (_lock) { DisabledRules.Add(ruleObjectId); RuleChanges.Add("Disable:" + ruleObjectId); }
        }

        public void InvalidateRuleCache(Guid ruleObjectId)
        {
            lock (_lock) RuleChanges.Add("Invalidate:" + ruleObjectId);
        }
    }
}
