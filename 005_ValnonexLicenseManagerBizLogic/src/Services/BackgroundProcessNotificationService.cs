/*
 * Wraps an async-operation repository to start, update and delete background process records.
 * Starting a process goes straight to the repository. Status changes and deletions go through
 * TryRunWithRetry, which repeats a failing call with growing pauses and logs the failure instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using Valnonex.Contracts.Common.BackgroundProcessing;
using Valnonex.Pandora.Persistence.Contracts;
using talnerex.LicenseManager.BizLogic;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class BackgroundProcessNotificationService : IBackgroundProcessNotificationService
    {
        /// <summary>
        /// There is one entry per retry, so a call is tried at most four times, with pauses adding
        /// up to 2.7 seconds before the last attempt.
        /// </summary>
        private static readonly TimeSpan[] RetryDelays =
        {
            TimeSpan.FromMilliseconds(200),
            TimeSpan.FromMilliseconds(500),
            TimeSpan.FromSeconds(2),
        };

        private readonly IAsyncOperationRepository _asyncOperationRepository;
        
        public BackgroundProcessNotificationService(IAsyncOperationRepository asyncOperationRepository)
        {
            _asyncOperationRepository = asyncOperationRepository;
        }

        public Guid StartProcessWithUserId(string name, string statusDetails, Guid initiatorUserId, string cancellationUrl = null)
        {
            return _asyncOperationRepository.Start(name, statusDetails, cancellationUrl, initiatorUserId);
        }

        public Guid StartProcessWithAllowedRoles(string name, string statusDetails, List<Guid> allowedRoles, string cancellationUrl = null)
        {
            return _asyncOperationRepository.Start(name, statusDetails, cancellationUrl, allowedRoles);
        }

        public void ChangeProcessStatus(Guid processId, string statusDetails, int percentageStatus)
        {
            // The bool from TryRunWithRetry is discarded, so after the last failed attempt this
            // returns normally and the failure only shows in the error log.
            TryRunWithRetry(() => _asyncOperationRepository.Update(processId, statusDetails, percentageStatus),
                            "Update background process state");
        }

        public void Delete(Guid processId)
        {
            TryRunWithRetry(() => _asyncOperationRepository.Delete(processId),
                            "Delete background process");
        }

        private bool TryRunWithRetry(Action acion, string actionName = null)
        {
            // Without a given name, the log messages fall back to the delegate's method name.
            if (actionName == null)
                actionName = acion.Method.Name;

            var attempt = 0;
            while (true)
            {
                try
                {
                    acion();
                    return true;
                }
                catch (Exception exception) when (attempt < RetryDelays.Length)
                {
                    // The exception filter catches only while attempts remain. With three delays,
                    // failures at attempts 0, 1 and 2 sleep 200, 500 and 2000 ms. The fourth
                    // failure (attempt 3) skips this clause and reaches the final catch, which
                    // returns false.
                    var currentDelay = RetryDelays[attempt];
                    LogHelper.LogDebug($"{GetType().Name}: Failed to run {actionName}. " +
                                       $"Retrying in {currentDelay.TotalMilliseconds}ms. " +
                                       $"Attempt {attempt + 1}/{RetryDelays.Length + 1}. " +
                                       $"Exception: {exception}");

                    System.Threading.Thread.Sleep(currentDelay);
                    attempt++;
                }
                catch (Exception exception)
                {
                    LogHelper.LogError($"{GetType().Name}: Failed to run {actionName}.", exception);
                    return false;
                }
            }
        }
    }
}
