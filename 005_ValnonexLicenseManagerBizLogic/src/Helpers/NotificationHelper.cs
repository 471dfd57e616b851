/*
 * Reports a run's progress through one background-process notification. StartNotifications either
 * creates the notification or reactivates the one from an earlier call, and stores its id in
 * _notificationId. The other methods then update that same notification with a localized status
 * and a percentage. Update failures are logged and swallowed, and only StartNotifications reacts
 * to a failure, by creating a new notification.
 */
using System;
using System.Text;
using talnerex.LicenseManager.BizLogic.Services;
using Valnonex.Resources;
using Valnonex.LicenseManager.BizLogic.Services;
using talnerex.LicenseManager.BizLogic;
using Valnonex.Contracts.Common.BackgroundProcessing;
using Valnonex.Hosting.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    internal class NotificationHelper
    {
        /// <summary>
        /// The localized texts are read once, when the class is first used, and all instances share
        /// them.
        /// </summary>
        private static readonly string NotificationName = GetLocalized("NotificationName");
        private static readonly string ActivatedNotificationStatus = GetLocalized("ActivatedNotificationStatus");
        private static readonly string ActivatingEngineNotificationStatus = GetLocalized("ActivatingEngineNotificationStatus");
        private static readonly string ProcessingFinishedNotificationStatus = GetLocalized("ProcessingFinishedNotificationStatus");
        private static readonly string ErrorNotificationStatus = GetLocalized("ErrorNotificationStatus");

        /// <summary>
        /// Stays Guid.Empty until StartNotifications runs, and the Set methods pass whatever value
        /// is stored here.
        /// </summary>
        private Guid _notificationId = Guid.Empty;

        public void StartNotifications()
        {
            if (_notificationId == Guid.Empty)
            {
                _notificationId = Service.StartProcessWithUserId(NotificationName, ActivatedNotificationStatus, Guid.Empty);
            }
            else
            {
                // Reuses the existing notification; if the update fails, a new notification is
                // started and its id replaces the old one.
                var updated = TryUpdateNotificationStatus(_notificationId, ActivatedNotificationStatus, 0);
                if (!updated)
                {
                    LogHelper.LogWarning($"LicenseManagerWorker: cannot update notification {_notificationId}. Creating new.");
                    _notificationId = Service.StartProcessWithUserId(NotificationName, ActivatedNotificationStatus, Guid.Empty);
                }
            }
        }

        public void SetActivatingEngineNotificationStatus(int engineNumber, int totalEnginesNumber, string engineName)
        {
            // engineNumber is zero-based. For engine 2 of 5, the status shows "3/5" and the
            // integer progress is 2*100/5 = 40, which is the share of engines before this one. A
            // totalEnginesNumber of 0 throws DivideByZeroException.
            var status = string.Format(ActivatingEngineNotificationStatus, engineName, $"{engineNumber + 1}/{totalEnginesNumber}");
            var progressPercentage = engineNumber * 100 / totalEnginesNumber;
            TryUpdateNotificationStatus(_notificationId, status, progressPercentage);
        }

        public void SetProcessingFinishedStatus() => TryUpdateNotificationStatus(_notificationId, ProcessingFinishedNotificationStatus, 100);

        public void SetErrorStatus() => TryUpdateNotificationStatus(_notificationId, ErrorNotificationStatus, 100);

        /// <summary>
        /// The service is resolved from the container on each access rather than cached.
        /// </summary>
        private static IBackgroundProcessNotificationService Service => ContainerFactory.Resolver.Get<IBackgroundProcessNotificationService>();

        private static string GetLocalized(string key) => GRM.GetString(typeof(LicenseManagerService), key);

        /// <summary>
        /// Returns false after logging the id, status and progress when ChangeProcessStatus throws
        /// any exception.
        /// </summary>
        private bool TryUpdateNotificationStatus(Guid processId, string status, int progressPercentage)
        {
            try
            {
                Service.ChangeProcessStatus(processId, status, progressPercentage);
                return true;
            }
            catch (Exception ex)
            {
                var message = $"Cannot update background process notification. ProcessId: {processId}, Status: {status}, Progress: {progressPercentage}.";
                LogHelper.LogError(message, ex);
                return false;
            }
        }
    }
}
