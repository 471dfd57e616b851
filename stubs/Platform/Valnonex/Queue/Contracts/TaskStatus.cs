// Stand-in for the application platform: the states of a work queue task.
namespace Valnonex.Queue.Contracts
{
    public enum TaskStatus
    {
        New = 0,
        Running = 1,
        Completed = 2,
        Failed = 3
    }
}
