// Stand-in for the application platform (compliance rules): switches a rule on or off through the event service.
using System;

namespace talnerex.SPS.Contracts.ComplianceRules
{
    public static class ComplianceRuleHelper
    {
        public static void Enabled(IComplianceRuleEventService eventService, Guid ruleObjectId, ComplianceRuleEnableState state)
        {
            if (state == ComplianceRuleEnableState.Enabled)
                eventService.EnableRule(ruleObjectId);
            else
                eventService.DisableRule(ruleObjectId);
        }
    }
}
