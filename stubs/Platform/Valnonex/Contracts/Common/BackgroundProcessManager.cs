// Stand-in for the application platform: background processes in memory (a module may register its own manager instead).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valnonex.Contracts.Common
{
    public class BackgroundProcessManager : IBackgroundProcessManager
    {
        private readonly Dictionary<Guid, BackgroundProcess> _processes = new Dictionary<Guid, BackgroundProcess>();

        public BackgroundProcess StartNew(Action<BackgroundProcess> action)
        {
            var process = new BackgroundProcess { Id = Guid.NewGuid(), StartTime = DateTime.UtcNow };
            lock (_processes) _processes[process.Id] = process;
            process.Task = Task.Run(() =>
            {
                try
                {
                    action?.Invoke(process);
                }
                catch (Exception e)
                {
                    process.StatusDetails = e.Message;
                }
                finally
                {
                    process.FinishTime = process.FinishTime ?? DateTime.UtcNow;
                }
            });
            return process;
        }

        public StartAsyncOperationResult CreateAsyncOperation(BackgroundProcess processInfo, Action<StartAsyncOperationResult> init = null)
        {
            var result = new StartAsyncOperationResult { OperationId = processInfo?.Id ?? Guid.Empty, OperationName = processInfo?.OperationName };
            init?.Invoke(result);
            return result;
        }

        public Guid StartOperation(string operationName, string statusDetails, string cancellationUrl)
        {
            var process = new BackgroundProcess { Id = Guid.NewGuid(), OperationName = operationName, StatusDetails = statusDetails, StartTime = DateTime.UtcNow };
            lock (_processes) _processes[process.Id] = process;
            return process.Id;
        }

        public void UpdateOperation(Guid operationId, string statusDetails, int position)
        {
            BackgroundProcess process;
            lock (_processes)
                if (!_processes.TryGetValue(operationId, out process))
                    throw new KeyNotFoundException("Unknown operation " + operationId + ".");
            process.StatusDetails = statusDetails;
            if (position >= 100)
                process.FinishTime = DateTime.UtcNow;
        }

        public void DeleteOperation(Guid operationId)
        {
            lock (_processes) _processes.Remove(operationId);
        }

        public BackgroundProcess GetProcess(Guid id)
        {
            BackgroundProcess process;
            lock (_processes) _processes.TryGetValue(id, out process);
            process?.Update();
            return process;
        }
    }
}
