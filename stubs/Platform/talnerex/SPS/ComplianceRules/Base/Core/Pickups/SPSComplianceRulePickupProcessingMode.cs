// Stand-in for the application platform (compliance rules): when a compliance rule is processed.
namespace talnerex.SPS.ComplianceRules.Base.Core.Pickups
{
    public enum SPSComplianceRulePickupProcessingMode
    {
        ImmediateProcessing = 0,
        ControlledUpdate = 1,
        Asynchronous = 2
    }
}
