// Stand-in for the application platform (compliance rules): what a condition clause's value is.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupValueType
    {
        Value = 0,
        Attribute = 1
    }
}
