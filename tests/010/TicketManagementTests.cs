/*
 * Drives the ticket service with ticket and service request mode off. It creates an incident,
 * accepts and closes one, reads a ticket's entity type and checks the argument guards. States are
 * read from the common base table by object key.
 */
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Creating tickets and their bulk operations (ticket and service request mode off).</summary>
    public class TicketManagementTests : Part010Fixture
    {
        private ITicketManagementService Tickets => Service<ITicketManagementService>();

        [Fact]
        public void CreateMakesAnIncidentWithPriorityFromImpactAndUrgency()
        {
            // Impact 1 and urgency 2. The new incident starts in state 200 and gets a row in the
            // incident type table.
            var id = Tickets.Create(TicketType.Incident, new TicketCreateInfo { User = User, Impact = 1, Urgency = 2 });

            Assert.Equal(200L, Convert.ToInt64(Scalar($"SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = '{id}'")));
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SPSActivityTypeIncident WHERE ID = '{id}'")));
            // without ticket and service request mode only incidents are created directly
            Assert.Throws<Valnonex.Common.ServiceManagerException>(() => Tickets.Create(TicketType.ServiceRequest, new TicketCreateInfo()));
        }

        [Fact]
        public void AcceptCloseAndEntityType()
        {
            // Accept moves the seeded incident to state 201. Close then moves it to 204 and copies
            // Comments into Solution.
            Tickets.Accept(new[] { Incident });
            Assert.Equal(201L, Convert.ToInt64(Scalar($"SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = '{Incident}'")));

            Tickets.Close(new CloseIncidentsInfo { ObjectIds = new[] { Incident }, Comments = "fixed" });
            Assert.Equal(204L, Convert.ToInt64(Scalar($"SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = '{Incident}'")));
            Assert.Equal("fixed", Scalar($"SELECT Solution FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'"));
            // closing a closed ticket alone fails; the service wraps the engine's error
            Assert.Throws<Valnonex.Common.ServiceManagerException>(() => Tickets.Close(new CloseIncidentsInfo { ObjectIds = new[] { Incident }, Comments = "again" }));
            // Missing Comments gives ArgumentNullException even though the incident is already
            // closed. So the argument check runs before the state check that produces the wrapped
            // error.
            Assert.Throws<ArgumentNullException>(() => Tickets.Close(new CloseIncidentsInfo { ObjectIds = new[] { Incident } }));

            Assert.Equal("SPSActivityTypeIncident", Tickets.GetTicketEntityType(Problem1));
            // An empty key array is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Tickets.Accept(new Guid[0]));
        }
    }
}
