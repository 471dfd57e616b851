// Stand-in for the application platform: a task of the server's work queue.
namespace Valnonex.Queue.Contracts
{
    public class QueueTask
    {
        public TaskStatus Status { get; set; }
    }
}
