// Stand-in for the application platform (compliance rules): the event a compliance rule reacts to.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupConditionType
    {
        AfterMainObjectCreate = 0,
        ChangeOnMainObject = 1,
        BeforeMainObjectDelete = 2
    }
}
