// Stand-in for the application platform: the states of an activity (task).
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum ActivityStates
    {
        New = 200,
        Accepted = 201,
        InProgress = 202,
        Paused = 203,
        Closed = 204,
        Cancelled = 205,
    }
}
