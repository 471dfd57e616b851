/*
 * Declares a per-user contract for automatic time tracking. Every member takes the user's Guid, so
 * any state these members read or change is scoped by that identifier.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface IAutoTimeTrackingService
    {
        bool IsEnabled(Guid userID);
        TrackTimeSettings GetSettings(Guid userId);
        TrackTimeItemStatus[] GetStatus(Guid userID);
        /// <summary>
        /// The status is passed as a whole array, the same type GetStatus returns. Leaving out
        /// description passes an empty string rather than null.
        /// </summary>
        void SetStatus(Guid userID, TrackTimeItemStatus[] status, string description = "");
        void Stop(Guid userId);
        /// <summary>
        /// The action arrives as one data object per call.
        /// </summary>
        void TrackUserAction(Guid userId, TrackTimeUserAction actionData);
    }
}
