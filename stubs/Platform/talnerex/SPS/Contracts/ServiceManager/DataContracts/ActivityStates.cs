// Stand-in for the application platform: the states of an activity (task).
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum ActivityStates
    {
        Closed = 204,
        Cancelled = 205,
    }
}
