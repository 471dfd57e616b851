using System;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Job 10: queue management (the queue application's state, the ownership common to queues).</summary>
    public class QueueTests : Part010Fixture
    {
        private IQueueManagementService Queues => Service<IQueueManagementService>();

        [Fact]
        public void GetInfoReadsTheQueueApplicationState() => Assert.True(Queues.GetInfo().Enabled);

        [Fact]
        public void OwnershipKeepsOnlyWhatAllQueuesShare()
        {
            var ownership = Queues.GetOwnership(new[] { new Guid("10000000-0000-4000-8e32-000000000001"), new Guid("10000000-0000-4000-8e32-000000000002") });

            Assert.Equal(new Guid("10000000-0000-4000-8f32-000000000021"), ownership.OrgUnitID);
            Assert.Null(ownership.CostCenterID);
            Assert.Equal(new[] { Incident }, ownership.ActivityIDs);
        }
    }
}
