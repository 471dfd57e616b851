// Stand-in for the application platform (scheduler): how a schedule ends.
namespace Valnonex.HostScheduler.Contracts
{
    public enum CycleType
    {
        NoEnd = 0,
        EndAfterCycles = 1,
        EndByDate = 2
    }
}
