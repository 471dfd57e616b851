// Stand-in for the application platform: state reasons (SPSCommonPickupObjectStateReason.Value) set by the system.
namespace talnerex.SPS.Contracts
{
    public enum SPSObjectStateReasons
    {
        RefusedJournalClosing = 1,
        DragAndDrop2ndLevel = 2,
        Started = 3,
        Escalated = 4,
        Solved = 5
    }
}
