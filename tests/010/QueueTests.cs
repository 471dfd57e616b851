/*
 * Covers the queue service: whether the queue application is enabled, moving activities to a queue
 * profile, and the ownership that several queues share.
 */
using System;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Queue management (the queue application's state, moving tickets to a queue, the ownership common to queues).</summary>
    public class QueueTests : Part010Fixture
    {
        private IQueueManagementService Queues => Service<IQueueManagementService>();

        [Fact]
        public void GetInfoReadsTheQueueApplicationState() => Assert.True(Queues.GetInfo().Enabled);

        [Fact]
        public void UpdateQueueProfileMovesTheTicketsToTheQueue()
        {
            var secondLevel = new Guid("10000000-0000-4000-8f32-000000000012");
            // UpdateQueueProfile writes the profile key into the Queue column of every listed
            // activity. The check ignores case.
            Queues.UpdateQueueProfile(new Valnonex.Contracts.ServiceManagement.DataContracts.EQM.ActivityQueueInfo { ObjectIds = new[] { Incident }, QueueProfile = secondLevel });
            Assert.Equal(secondLevel.ToString(), Convert.ToString(Scalar($"SELECT Queue FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'")), true);
        }

        [Fact]
        public void OwnershipKeepsOnlyWhatAllQueuesShare()
        {
            // GetOwnership merges two queues. The org unit both share is kept, the cost center
            // they do not share comes back null, and ActivityIDs holds just Incident.
            var ownership = Queues.GetOwnership(new[] { new Guid("10000000-0000-4000-8e32-000000000001"), new Guid("10000000-0000-4000-8e32-000000000002") });

            Assert.Equal(new Guid("10000000-0000-4000-8f32-000000000021"), ownership.OrgUnitID);
            Assert.Null(ownership.CostCenterID);
            Assert.Equal(new[] { Incident }, ownership.ActivityIDs);
        }
    }
}
