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

        /// <summary>
        /// A repair order is one new booking per given booking (OrderType 20, ProvisioningStatus 0, InstallationBooking the
        /// given booking, Consumer the recipient); the returned order ID is new. The provisioning workflow does not run here.
        /// </summary>
        public Guid CreateRepairOrder(talnerex.SPS.Contracts.Portal.DataContracts.UninstallOrderInfo info, Guid[] bookingObjectIds)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (bookingObjectIds == null || bookingObjectIds.Length == 0) throw new ArgumentException("No bookings given.", nameof(bookingObjectIds));
            var orderId = Guid.NewGuid();
            foreach (Guid booking in bookingObjectIds)
                Stubs.Data.SqlDb.Execute("INSERT INTO SVCServiceBookingClassBase (ID, [Expression-ObjectID], OrderType, ProvisioningStatus, InstallationBooking, Consumer) "
                    + "VALUES (@id, @obj, 20, 0, @booking, @consumer)", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "@id", Guid.NewGuid() }, { "@obj", Guid.NewGuid() }, { "@booking", booking }, { "@consumer", info.RecipientID },
                });
            return orderId;
        }
    }
}
