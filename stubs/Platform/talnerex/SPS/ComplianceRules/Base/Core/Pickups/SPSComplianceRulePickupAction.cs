// Stand-in for the application platform (compliance rules): the action a compliance rule runs.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupAction
    {
        Execute = 0,
        Notify = 1
    }
}
