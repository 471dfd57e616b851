// Stand-in for the application platform: the self-service portal's order service.
using System;
using talnerex.SPS.Contracts.Portal.ServiceContracts;
using talnerex.SPS.DataLayer.Command;

namespace talnerex.SPS.Portal
{
    /// <summary>
    /// Removal of an installation marks its booking as being uninstalled (Uninstalled = 1); the removal
    /// workflow of the platform does not run here.
    /// </summary>
    public class SelfServiceOrderService : ISelfServiceOrder
    {
        public void ManualBookingsUninstalling(Guid[] bookingObjectIds)
        {
            if (bookingObjectIds == null) throw new ArgumentNullException(nameof(bookingObjectIds));
            foreach (Guid id in bookingObjectIds)
            {
                var cmd = new UpdateQueryCommand("SVCServiceBookingClassBase", "Uninstalled", "1 AS Uninstalled", "[Expression-ObjectID] = @Id");
                cmd.AsqlParameters.Add("@Id", id);
                cmd.Execute();
            }
        }
    }
}
