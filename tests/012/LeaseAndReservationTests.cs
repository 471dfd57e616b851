/*
 * Checks the state rules of SlotLease and ResourceReservation. A lease completes at most once and
 * then refuses renewal. A lease past its TTL reads Expired and refuses both Complete and Renew. A
 * reservation runs its release callback once, however many threads dispose it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valnonex.FunctionEngine.Contracts;
using Valnonex.FunctionEngine.Contracts.DataObjects;
using Valnonex.FunctionEngine.Contracts.Lifecycle;
using Valnonex.FunctionEngine.Contracts.Reservation;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class LeaseAndReservationTests
    {
        [Fact]
        public void A_lease_completes_once()
        {
            var lease = new SlotLease(Guid.NewGuid(), 1, TimeSpan.FromMinutes(1));

            Assert.True(lease.IsActive);
            Assert.True(lease.Complete());
            Assert.False(lease.Complete());
            // Dispose after a successful Complete leaves the state at Completed.
            lease.Dispose();
            Assert.Equal(LeaseState.Completed, lease.State);
            Assert.False(lease.Renew(TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void A_lease_past_its_ttl_that_nobody_read_cannot_be_completed()
        {
            // A zero TTL puts the lease past its expiry before Complete runs, so Complete returns
            // false and the state turns Expired.
            var lease = new SlotLease(Guid.NewGuid(), 1, TimeSpan.Zero);

            Assert.False(lease.Complete());
            Assert.Equal(LeaseState.Expired, lease.State);
        }

        [Fact]
        public void A_lease_expires_after_its_ttl_unless_renewed()
        {
            var renewed = new SlotLease(Guid.NewGuid(), 1, TimeSpan.FromMilliseconds(300));
            var lapsed = new SlotLease(Guid.NewGuid(), 1, TimeSpan.FromMilliseconds(300));

            // Renewing within the 300 ms TTL extends it to a minute, so after the 500 ms sleep
            // only the lease left alone has lapsed.
            Assert.True(renewed.Renew(TimeSpan.FromMinutes(1)));
            Thread.Sleep(500);

            Assert.Equal(LeaseState.Active, renewed.State);
            Assert.False(lapsed.Renew(TimeSpan.FromMinutes(1)));
            Assert.Equal(LeaseState.Expired, lapsed.State);
            Assert.False(lapsed.Complete());
        }

        [Fact]
        public void A_reservation_is_released_once_however_often_it_is_disposed()
        {
            int released = 0;
            var reservation = new ResourceReservation(Guid.NewGuid(), WorkerType.Isolated, DataLayerMode.Full, FunctionType.Unknown,
                ResourceProfile.IsolatedMemoryMb[DataLayerMode.Full], _ => Interlocked.Increment(ref released));

            // Sixteen concurrent Dispose calls race, and the counter is incremented atomically, so
            // the assertion sees the exact number of callback runs.
            Parallel.For(0, 16, _ => reservation.Dispose());

            Assert.Equal(1, released);
            Assert.True(reservation.IsDisposed);
            // The text reports the reservation's memory, read from IsolatedMemoryMb for the Full
            // mode.
            Assert.Equal("Allowed (400 MB)", AllowResult.Allowed(reservation).ToString());
        }
    }
}
