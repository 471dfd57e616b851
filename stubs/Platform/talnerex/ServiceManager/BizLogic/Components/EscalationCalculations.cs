// Stand-in for the application platform: which escalation points the escalation engine recalculates.
namespace talnerex.ServiceManager.BizLogic.Components
{
    public enum EscalationCalculations
    {
        All,
        RecalculateAll
    }
}
