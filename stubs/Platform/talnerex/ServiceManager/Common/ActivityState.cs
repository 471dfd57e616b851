// Stand-in for the application platform: the states of an activity (values of SPSCommonClassBase.State).
namespace talnerex.ServiceManager.Common
{
    public enum ActivityState
    {
        New = 200,
        Accepted = 201,
        InProgress = 202,
        Paused = 203,
        Closed = 204,
        Cancelled = 205
    }
}
