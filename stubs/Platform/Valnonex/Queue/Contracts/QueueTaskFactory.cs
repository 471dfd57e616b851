// Stand-in for the application platform: the work queue, kept in memory (no worker takes tasks off it here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Queue.Contracts
{
    public class QueueTaskFactory : IQueueTaskFactory
    {
        private static readonly List<QueuedTask> Queue = new List<QueuedTask>();

        /// <summary>The tasks queued in this process, oldest first.</summary>
        public static IList<QueuedTask> QueuedTasks { get { lock (Queue) return Queue.ToList(); } }

        public void AddTask(string taskType, string task, Guid processId, Guid instanceId, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrEmpty(taskType)) throw new ArgumentNullException(nameof(taskType));
            lock (Queue) Queue.Add(new QueuedTask(taskType, task, processId, instanceId, parameters ?? new Dictionary<string, string>()));
        }

        public class QueuedTask
        {
            public QueuedTask(string taskType, string task, Guid processId, Guid instanceId, Dictionary<string, string> parameters)
            {
                TaskType = taskType;
                Task = task;
                ProcessId = processId;
                InstanceId = instanceId;
                Parameters = parameters;
            }

            public string TaskType { get; }
            public string Task { get; }
            public Guid ProcessId { get; }
            public Guid InstanceId { get; }
            public Dictionary<string, string> Parameters { get; }
        }
    }
}
