// Stand-in for the application platform: the notification of a background process that users see.
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.Common.BackgroundProcessing
{
    public interface IBackgroundProcessNotificationService
    {
        Guid StartProcessWithUserId(string name, string statusDetails, Guid initiatorUserId, string cancellationUrl = null);

        Guid StartProcessWithAllowedRoles(string name, string statusDetails, List<Guid> allowedRoles, string cancellationUrl = null);

        void ChangeProcessStatus(Guid processId, string statusDetails, int percentageStatus);

        void Delete(Guid processId);
    }
}
