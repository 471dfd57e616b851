// Stand-in for the application platform: the self-service portal's order service.
using System;

namespace talnerex.SPS.Contracts.Portal.ServiceContracts
{
    public interface ISelfServiceOrder
    {
        /// <summary>Starts the removal of the installations the given bookings (object IDs) made.</summary>
        void ManualBookingsUninstalling(Guid[] bookingObjectIds);
    }
}
