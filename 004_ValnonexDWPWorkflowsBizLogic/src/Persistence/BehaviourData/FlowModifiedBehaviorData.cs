namespace Valnonex.DWP.Workflows.Persistence.BehaviourData
{
    /// <summary>Passed to the flow behaviour on modification: the status the flow had before.</summary>
    public class FlowModifiedBehaviorData
    {
        public int OldStatus { get; set; }
    }
}
