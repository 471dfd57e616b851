// Stand-in for the application platform: the kinds of journal entries of tickets.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum ActivityAction
    {
        Comment = 0,
        IncidentCreated = 1,
        ProblemCreated = 2,
        ChangeCreated = 3,
        TaskCreated = 4,
        Pause = 5,
        Stop = 6,
        SuspendSolutionFinished = 7,
        AutomaticSolutionTermination = 8,
        IncomingCallSuspend = 9,
        CallTrackerCallAnswered = 10,
        CallTrackerCallNotAnswered = 11,
        MDMActionSuccess = 12,
        MDMActionFailed = 13,
        MDMSendMessageSuccess = 14,
        ES_ESA_Publish = 15
    }
}
