// Stand-in for the application platform: a worker that tells whether a run is in progress.
namespace Valnonex.Contracts.Common.Services
{
    public interface IWorkerRunningCheck
    {
        bool IsAnyInstanceRunning();
    }
}
