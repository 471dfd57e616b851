// Stand-in for the application platform: the self-service portal's order service.
using System;

namespace talnerex.SPS.Contracts.Portal.ServiceContracts
{
    public interface ISelfServiceOrder
    {
        /// <summary>Starts the removal of the installations the given bookings (object IDs) made.</summary>
        void ManualBookingsUninstalling(Guid[] bookingObjectIds);

        /// <summary>Orders the repair (reinstallation) of the given bookings' installations; returns the order's ID.</summary>
        Guid CreateRepairOrder(talnerex.SPS.Contracts.Portal.DataContracts.UninstallOrderInfo info, Guid[] bookingObjectIds);
    }
}
