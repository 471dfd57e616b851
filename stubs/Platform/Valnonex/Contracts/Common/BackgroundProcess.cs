// Stand-in for the application platform: a running background process with its result data.
using System;

namespace Valnonex.Contracts.Common
{
    public class BackgroundProcess : BackgroundProcessInfo
    {
        /// <summary>The process's result.</summary>
        public object Data { get; set; }

        /// <summary>Called by <see cref="Update"/> to refresh the info (status details, finish time).</summary>
        public Action<BackgroundProcessInfo> UpdateAction { get; set; }

        public bool IsCanceled { get; private set; }

        /// <summary>The running work (set by the manager that started it).</summary>
        public System.Threading.Tasks.Task Task { get; set; }

        public void Update()
        {
            UpdateAction?.Invoke(this);
        }

        public void Cancel()
        {
            IsCanceled = true;
        }
    }
}
