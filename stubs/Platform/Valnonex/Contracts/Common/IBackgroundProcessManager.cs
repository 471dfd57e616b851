// Stand-in for the application platform: runs work in the background and reports its progress.
using System;

namespace Valnonex.Contracts.Common
{
    public interface IBackgroundProcessManager
    {
        /// <summary>Starts the action on a new process in the background; returns the process.</summary>
        BackgroundProcess StartNew(Action<BackgroundProcess> action);

        /// <summary>The handle callers get for a started process.</summary>
        StartAsyncOperationResult CreateAsyncOperation(BackgroundProcess processInfo, Action<StartAsyncOperationResult> init = null);

        /// <summary>The process, refreshed by its update action; null when unknown.</summary>
        BackgroundProcess GetProcess(Guid id);

        /// <summary>Starts an operation users follow (no action runs); returns its ID.</summary>
        Guid StartOperation(string operationName, string statusDetails, string cancellationUrl);

        /// <summary>Sets the status of an operation; at 100 percent it is finished.</summary>
        void UpdateOperation(Guid operationId, string statusDetails, int position);

        void DeleteOperation(Guid operationId);
    }
}
