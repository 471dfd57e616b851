// Stand-in for the application platform: the compliance rule engine's event service.
using System;

namespace talnerex.SPS.Contracts.ComplianceRules
{
    public interface IComplianceRuleEventService
    {
        void RegisterEvent(EventContextDTO context);
        void EnableRule(Guid ruleObjectId);
        void DisableRule(Guid ruleObjectId);

        /// <summary>Drops the engine's cached copy of the rule (it is read again on the next event).</summary>
        void InvalidateRuleCache(Guid ruleObjectId);
    }
}
