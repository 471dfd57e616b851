// Stand-in for the application platform: state groups (SPSCommonPickupObjectStateReason.StateGroup) of change approvals and change tasks.
namespace talnerex.SPS.Contracts
{
    public enum SPSObjectStateReasonGroups
    {
        SVMChangeApprovalState = 20,
        SVMChangeTaskState = 21
    }
}
