/*
 * Runs background work in-process and tracks it for the current user, alongside operations kept by
 * a repository. StartNew schedules an action on a task and stores its BackgroundProcess in a
 * shared cache. A ProcessUpdateTimer per process then refreshes that cache entry every two seconds
 * and applies cancellation requests that CancelProcess puts into a second cache. Query and cancel
 * methods first call CleanupProcesses, which drops stale cancellation requests and processes that
 * finished over an hour ago. Operations kept only in the repository are started, updated, finished
 * and cancelled through it, with localizable texts serialized to strings first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.BizLogic.BackgroundProcessLocalization;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using System.Timers;

namespace Valnonex.Pandora.BizLogic
{
    public class BackgroundProcessManager : IBackgroundProcessManager
    {
        private readonly IPandoraUserProfile _userProfile;
        private readonly IAsyncOperationRepository _asyncOperationRepository;
        /// <summary>
        /// Set once when the instance is built; CleanupProcesses measures against it to decide
        /// whether the repository cleanup runs.
        /// </summary>
        private DateTime _lastCheckTime = DateTime.UtcNow;
        private readonly ICollectionCache<Guid, BackgroundProcess> _processesCache;
        /// <summary>
        /// Holds ids of processes whose cancellation was requested; values are stored as null, so
        /// only the presence of an entry matters.
        /// </summary>
        private readonly ICollectionCache<Guid, string> _processesToCancelCache;
        private const string ProcessCancellationListName = "ProcessesToCancelCache";
        private const string BackgroundProcessesCacheName = "BackgroundProcessesCache";
        private readonly IStringLocalizer _stringLocalizer;
        public BackgroundProcessManager(IPandoraUserProfile userProfile, IAsyncOperationRepository asyncOperationRepository, ICacheProvider cacheProvider, IStringLocalizer stringLocalizer)
        {
            _userProfile = userProfile;
            _processesCache = cacheProvider.Create<Guid, BackgroundProcess>(BackgroundProcessesCacheName);
            _processesToCancelCache = cacheProvider.Create<Guid, string>(ProcessCancellationListName);
            _asyncOperationRepository = asyncOperationRepository;
            _stringLocalizer = stringLocalizer;
            // The repository is pruned on every construction; later runs depend on the 23-hour
            // check in CleanupProcesses.
            _asyncOperationRepository.CleanupProcesses();
        }

        public BackgroundProcess StartNew(Action<BackgroundProcess> action)
        {
            CleanupProcesses();
            var process = new BackgroundProcess
            {
                Id = Guid.NewGuid(),
                StartTime = DateTime.UtcNow,
                InitiatedBy = _userProfile.UserId
            };

            // The action runs on a pool task while this method returns at once; the process is put
            // in the cache just after scheduling, and the timer's first write-back comes 2 seconds
            // later.
            Task.Factory.StartNew(() =>
            {
                var processUpdateTimer = new ProcessUpdateTimer(process,_processesCache,_processesToCancelCache);
                processUpdateTimer.Start();
                try
                {
                    // A null action still starts the timer and, for Normal processes, sets
                    // FinishTime at once.
                    action?.Invoke(process);
                }
                finally
                {
                    // Only Normal processes get a FinishTime here, and CleanupProcesses evicts
                    // only processes with a FinishTime; for other types this block leaves
                    // FinishTime as the action left it.
                    if (process.Type == BackgroundProcessType.Normal)
                    {
                        process.FinishTime = DateTime.UtcNow;
                    }
                }
            });

            _processesCache.AddEntry(process.Id, process);

            return process;
        }

        public BackgroundProcess GetProcess(Guid id)
        {
            CleanupProcesses();
            // A process started by another user is reported as missing (null), even to an admin.
            if (!_processesCache.TryGetEntry(id, out var info) || info.InitiatedBy != _userProfile.UserId)
            {
                return null;
            }

            // Refreshes the cached object before returning it.
            info.Update();

            return info;
        }


        public BackgroundProcessInfo GetProcessInfo(Guid id)
        {
            var process = GetProcess(id);
            return new BackgroundProcessInfoLocalizationProxy(process, _stringLocalizer);
        }

        public bool CancelProcess(Guid id)
        {
            CleanupProcesses();
            // Cancellation is only requested here: a cached process has its id queued for its
            // timer, any other id goes to the repository as CancellationRequested, and that branch
            // returns true whatever the repository holds.
            if (_processesCache.TryGetEntry(id, out var process))
            {
                // Initiators may cancel their own processes; admins may also cancel other users'
                // Normal processes, but not their Fast ones.
                var isAccessible = process.InitiatedBy == _userProfile.UserId ||
                                   _userProfile.IsAdmin && process.Type == BackgroundProcessType.Normal;
                if (!isAccessible || !process.Cancelable || process.IsFinished)
                {
                    return false;
                }

                _processesToCancelCache.AddEntry(id, null);
                return true;
            }

            _asyncOperationRepository.ChangeStatus(id, _userProfile.UserId, AsyncOperationStatus.CancellationRequested);
            return true;
        }

        public BackgroundProcessInfo[] GetProcessInfos()
        {
            CleanupProcesses();
            var userId = _userProfile.UserId;
            // Admins see every Normal process plus their own Fast ones; other users see only
            // processes they started.
            var fastProcesses = _userProfile.IsAdmin ? 
                _processesCache.Values.Where(p => p.Type == BackgroundProcessType.Normal || p.Type == BackgroundProcessType.Fast && p.InitiatedBy == userId) :
                _processesCache.Values.Where(p => p.InitiatedBy == userId);

            var processes = fastProcesses.ToList();

            // Roles must parse as Guids or Guid.Parse throws. Union uses the items' default
            // equality, so one Id can still arrive twice; sorting newest first before DistinctBy
            // keeps the entry with the latest StartTime for each Id.
            var resultProcesses =
                processes
                    .Union(_asyncOperationRepository.GetOperations(userId))
                    .Union(_asyncOperationRepository.GetOperationsByRoles(_userProfile.Roles.Select(Guid.Parse).ToList()))
                    .OrderByDescending(p => p.StartTime)
                    .DistinctBy(x => x.Id)
                    .Select(x => new BackgroundProcessInfoLocalizationProxy(x, _stringLocalizer));

            var result = resultProcesses.ToArray();

            return result;
        }

        public StartAsyncOperationResult CreateAsyncOperation(BackgroundProcess processInfo, Action<StartAsyncOperationResult> init = null)
        {
            // A null processInfo yields Guid.Empty and a null name; init may adjust the result
            // before it is returned.
            var result = new StartAsyncOperationResult
            {
                OperationId = processInfo?.Id ?? Guid.Empty,
                OperationName = processInfo?.OperationName
            };

            init?.Invoke(result);

            return result;
        }

        private void CleanupProcesses()
        {
            var now = DateTime.UtcNow;

            var allProcesses = _processesCache.Values.ToList();
            // Cancellation entries that match no cached process id, compared as strings, are stale
            // and are removed below.
            var processesIdsToCancel = _processesToCancelCache.Where(x => allProcesses.TrueForAll(y => y.Id.ToString() != x));

            foreach (var processId in processesIdsToCancel)
            {
                if (Guid.TryParse(processId, out Guid processIdGuid))
                {
                    _processesToCancelCache.RemoveEntry(processIdGuid);
                }
            }

            var processesForCleanup = allProcesses
                .Where(x =>
                {
                    // FinishTime minus now is negative for past times: a process that finished 90
                    // minutes ago gives -1.5 and is removed, while one that finished 30 minutes
                    // ago (-0.5) or is still running (null, and null < -1 is false) stays.
                    var processDifference = x.FinishTime?.Subtract(now).TotalHours;
                    return processDifference < -1;
                })
                .Select(x => x.Id);

            foreach (var processId in processesForCleanup)
            {
                _processesCache.RemoveEntry(processId);
            }

            // Repository cleanup runs only when more than 23 hours have passed since
            // _lastCheckTime.
            if (DateTime.UtcNow.Subtract(_lastCheckTime).TotalHours > 23)
            {
                _asyncOperationRepository.CleanupProcesses();
            }
        }

        public Guid StartOperation(string operationName, string statusDetails, string cancellationUrl)
        {
            var operationId = _asyncOperationRepository.Start(operationName, statusDetails, cancellationUrl, _userProfile.UserId);

            return operationId;
        }

        public Guid StartOperation(ValueLocalizationInfo operationName, ValueLocalizationInfo statusDetails, string cancellationUrl)
        {
            // Both texts are serialized as localization models, so the repository receives plain
            // strings.
            var editableStatusDetails = ConstructSerializationModel(statusDetails);
            var editableOperationName = ConstructSerializationModel(operationName);

            var operationGuid = StartOperation(editableOperationName.Serialize(), editableStatusDetails.Serialize(), cancellationUrl);

            return operationGuid;
        }

        public void UpdateOperation(Guid operationId, string statusDetails, int position)
        {
            _asyncOperationRepository.Update(operationId, statusDetails, position);
        }

        public void UpdateOperation(Guid operationId, ValueLocalizationInfo statusDetails, int position)
        {
            var editableStatusDetails = ConstructSerializationModel(statusDetails);

            UpdateOperation(operationId, editableStatusDetails.Serialize(), position);
        }

        public void DeleteOperation(Guid operationId)
        {
            _asyncOperationRepository.Delete(operationId);
        }

        public void MakeOperationCanceled(Guid operationId)
        {
            _asyncOperationRepository.ChangeStatus(operationId, _userProfile.UserId, AsyncOperationStatus.Canceled);
        }

        public void FinishOperation(Guid operationId, string details)
        {
            // Finishing is an Update with position 100 and the given details; no separate status
            // change is made.
            _asyncOperationRepository.Update(operationId, details, 100);
        }

        public void FinishOperation(Guid operationId, ValueLocalizationInfo details)
        {
            var editableDetails = ConstructSerializationModel(details);

            FinishOperation(operationId, editableDetails.Serialize());
        }

        /// <summary>
        /// Copies the three fields into the editable model, with Key renamed to ResourceKey, so it
        /// can be serialized.
        /// </summary>
        private static EditableValueLocalizationInfo ConstructSerializationModel(ValueLocalizationInfo localizableValue)
        {
            var model = new EditableValueLocalizationInfo
            {
                AssemblyName = localizableValue.AssemblyName,
                ResourceKey = localizableValue.Key,
                Arguments = localizableValue.Arguments
            };

            return model;
        }

        /// <summary>
        /// Polls one process: each tick applies a pending cancellation or calls Update, writes the
        /// process back into the shared cache, and schedules the next tick.
        /// </summary>
        private sealed class ProcessUpdateTimer
        {
            private readonly Timer _timer;
            private readonly BackgroundProcess _process;
            private readonly ICollectionCache<Guid, BackgroundProcess> _processesCache;
            private readonly ICollectionCache<Guid, string> _processesToCancelCache;

            public ProcessUpdateTimer(BackgroundProcess process, ICollectionCache<Guid, BackgroundProcess> processesCache, ICollectionCache<Guid, string> processesToCancelCache)
            {
                _timer = new Timer(2000d);
                _timer.Elapsed += UpdateProcessCache;
                // With AutoReset off, the timer fires once per Start, so ticks never overlap; the
                // handler restarts it itself.
                _timer.AutoReset = false;
                _process = process;
                _processesCache = processesCache;
                _processesToCancelCache = processesToCancelCache;
            }

            public void Start()
            {
                _timer.Start();
            }

            private void UpdateProcessCache(object source, ElapsedEventArgs e)
            {
                var wasCanceled = false;
                try
                {
                    _timer.Stop();
                    // A pending request triggers Cancel, and its entry is removed so the request
                    // is applied once.
                    if (_processesToCancelCache.Where(x => x == _process.Id.ToString()).Any())
                    {
                        _process.Cancel();
                        wasCanceled = true;
                        _processesToCancelCache.RemoveEntry(_process.Id);
                    }
                    else
                    {
                        _process.Update();
                    }

                    // The process is written back even after Cancel, so readers of the cache see
                    // its latest state.
                    _processesCache.AddEntry(_process.Id, _process);
                }
                finally
                {
                    // Because this is a finally block, polling restarts even if Cancel or Update
                    // throws; it stops for good once the process is finished or was cancelled in
                    // this tick.
                    if (!_process.IsFinished && !wasCanceled)
                    {
                        _timer.Start();
                    }
                }
            }
        }
    }
}
