// Stand-in for the application platform (compliance rules): the operator of a compliance rule condition clause.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupOperators
    {
        NoOperand = 0,
        Opening = 1,
        Update = 2
    }
}
