// Stand-in for the application platform (compliance rules): how a condition clause joins the previous one.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupClauseCondition
    {
        And = 0,
        Or = 1
    }
}
