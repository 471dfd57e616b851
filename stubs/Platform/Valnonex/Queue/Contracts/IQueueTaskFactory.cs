// Stand-in for the application platform: puts tasks on the server's work queue.
using System;
using System.Collections.Generic;

namespace Valnonex.Queue.Contracts
{
    public interface IQueueTaskFactory
    {
        /// <summary>Queues a task of the given type for a workflow process and instance.</summary>
        void AddTask(string taskType, string task, Guid processId, Guid instanceId, Dictionary<string, string> parameters);
    }
}
