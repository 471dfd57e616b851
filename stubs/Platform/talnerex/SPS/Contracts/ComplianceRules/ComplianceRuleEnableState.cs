// Stand-in for the application platform (compliance rules): whether a rule runs.
namespace talnerex.SPS.Contracts.ComplianceRules
{
    public enum ComplianceRuleEnableState
    {
        Enabled = 0,
        Disabled = 1
    }
}
