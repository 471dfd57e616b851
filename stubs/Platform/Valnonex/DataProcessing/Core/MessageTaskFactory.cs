// Stand-in for the application platform: the message task factory (the data-processing engine that runs the tasks is not here).
using System.Collections.Generic;
using Valnonex.DataProcessing.Contracts;

namespace Valnonex.DataProcessing.Core
{
    public class MessageTaskFactory : IMessageTaskFactory
    {
        private static readonly List<string> Created = new List<string>();

        /// <summary>The message files a task was created for, oldest first.</summary>
        public static string[] CreatedTasks
        {
            get { lock (Created) return Created.ToArray(); }
        }

        public void CreateTask(string messageFilePath)
        {
            lock (Created) Created.Add(messageFilePath);
        }
    }
}
