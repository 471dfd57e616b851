// Stand-in for the application platform: the state of a background (asynchronous) operation.
namespace Valnonex.Contracts.Common
{
    public enum AsyncOperationStatus
    {
        Running = 0,
        Completed = 1,
        Failed = 2,
        CancellationRequested = 3,
        Canceled = 4,
    }
}
