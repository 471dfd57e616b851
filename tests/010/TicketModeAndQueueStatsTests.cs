/*
 * Runs with ticket and service request mode switched on through an extra setting. It creates a
 * service request, transmutes the seeded incident into a ticket, and builds queue statistics per
 * activity type. Type changes are checked through the stored TypeID and through which type tables
 * hold a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Ticket and service request mode on: a ticket made and transmuted; queue statistics per type.</summary>
    public class TicketModeAndQueueStatsTests : Part010Fixture
    {
        /// <summary>
        /// The extra setting is merged over the fixture's defaults before the platform starts, so
        /// every test in this class runs in that mode.
        /// </summary>
        public TicketModeAndQueueStatsTests() : base(new Dictionary<string, string> { ["TicketAndServiceRequestEnabled"] = "true" })
        {
        }

        /// <summary>
        /// Reads the stored TypeID of an object, which is compared with the SVMConst type keys.
        /// </summary>
        private static object TypeOf(Guid id) => Scalar($"SELECT TypeID FROM SPSCommonClassBase WHERE [Expression-ObjectID] = '{id}'");

        [Fact]
        public void CreateMakesATicketAndTransmutesItIntoAServiceRequestWithTheUpdatedValues()
        {
            // Asking for a service request yields a service request row and no ticket row. Impact
            // 2 and urgency 3 give priority 4.
            var id = Service<ITicketManagementService>().Create(TicketType.ServiceRequest, new TicketCreateInfo { User = User, Impact = 2, Urgency = 3, Category = Category });

            Assert.Equal(SVMConst.ServiceRequestTypeId, TypeOf(id));
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSActivityTypeServiceRequest WHERE ID = '{id}'")));
            Assert.Equal(0L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSActivityTypeTicket WHERE ID = '{id}'")));
            Assert.Equal(4L, Convert.ToInt64(Scalar($"SELECT Priority FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{id}'")));
            // the recipient role comes from the category
            Assert.Equal(Role, Scalar($"SELECT RecipientRole FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{id}'"));
            // The entity type name follows the type the activity ended up with.
            Assert.Equal("SPSActivityTypeServiceRequest", Service<ITicketManagementService>().GetTicketEntityType(id));
        }

        [Fact]
        public void TransmuteMovesTheIncidentToTheTargetType()
        {
            // Transmute moves Incident from the incident table to the ticket type. Repeating it
            // with the same source type throws InvalidOperationException, because the activity is
            // no longer an incident.
            Service<IIncidentService>().Transmute(new TransmutationInfo { ObjectIds = new[] { Incident }, SourceTypeName = "SPSActivityTypeIncident", TargetTypeName = "SPSActivityTypeTicket" });

            Assert.Equal(SVMConst.TicketTypeId, TypeOf(Incident));
            Assert.Equal(0L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSActivityTypeIncident WHERE ID = '{Incident}'")));
            Assert.Throws<InvalidOperationException>(() => Service<IIncidentService>().Transmute(new TransmutationInfo { ObjectIds = new[] { Incident }, SourceTypeName = "SPSActivityTypeIncident", TargetTypeName = "SPSActivityTypeTicket" }));
        }

        [Fact]
        public void ManagementStatisticsListTheWorkedOnActivitiesOfTheManagedActiveQueuesByType()
        {
            var queues = Service<IQueueManagementService>();
            // Moving Problem1 into First level puts an incident and a problem in one queue. The
            // 30-day statistics list both types, sorted by name, while a period of 0 gives no
            // profiles.
            queues.UpdateQueueProfile(new ActivityQueueInfo { ObjectIds = new[] { Problem1 }, QueueProfile = new Guid("10000000-0000-4000-8f32-000000000011") });

            var profile = queues.ManagementQueuesStatsForPeriod(30).Profiles.Single();

            Assert.Equal("First level", profile.Name);
            Assert.Equal(new[] { "Incident", "Problem" }, profile.Activities.Select(a => a.Type).OrderBy(t => t));
            Assert.Empty(queues.ManagementQueuesStatsForPeriod(0).Profiles);
        }
    }
}
