// Stand-in for the application platform: how a recurring schedule ends (the names of both engine versions share values).
namespace talnerex.ServiceManager.Common
{
    public enum CycleType
    {
        None = 0,
        NoLimits = None,
        ByCycles = 1,
        MaxRepetitions = ByCycles,
        UntilDate = 2,
        EndAfter = UntilDate
    }
}
