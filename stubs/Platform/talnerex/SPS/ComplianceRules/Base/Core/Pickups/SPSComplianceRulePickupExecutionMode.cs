// Stand-in for the application platform (compliance rules): whose data access rights a compliance rule runs with.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupExecutionMode
    {
        InstantDataAccessRights = 0,
        SystemDataAccessRights = 1
    }
}
