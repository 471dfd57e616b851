/*
 * Exercises TicketingUtil on the seeded incident. Lookup by ticket number or by object id gives
 * the kind and the object id, and an unknown number gives Ok false with a message naming it.
 * TransmuteIfNeeded turns the incident into a ticket, and skips with a message starting "No
 * transmutation needed" when the target kind is the current one or is SvmKbArticleType.
 */
using System;
using Valnonex.CUSTUtility.Core;
using Valnonex.CUSTUtility.Core.Ticketing;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>Ticket information by number or object, and turning an incident into a ticket.</summary>
    public class TicketingTests : Part003Fixture
    {
        /// <summary>
        /// Object id of the ticket numbered I-1001 in the seed.
        /// </summary>
        private static readonly Guid Incident = new Guid("a3f0c2d1-0003-4000-8000-000000000601");

        [Fact]
        public void LoadTicketingInfo_finds_the_ticket_by_number_with_its_kind()
        {
            var result = TicketingUtil.LoadTicketingInfo("I-1001");
            Assert.True(result.Ok, result.Message);
            Assert.Equal(TicketingKind.SpsActivityTypeIncident, result.Data.Kind);
            Assert.Equal(Incident, result.Data.ObjectId);
        }

        [Fact]
        public void An_unknown_ticket_is_reported_as_not_found()
        {
            var result = TicketingUtil.LoadTicketingInfo("X-1");
            Assert.False(result.Ok);
            // The message embeds the requested number as given.
            Assert.Equal("Ticket was not found for X-1", result.Message);
        }

        [Fact]
        public void TransmuteIfNeeded_turns_the_incident_into_a_ticket()
        {
            var result = TicketingUtil.TransmuteIfNeeded(Incident, TicketingKind.SpsActivityTypeTicket, null);
            Assert.True(result.Ok, result.Message);
            // The object keeps its id after the change, so the same id now loads with the ticket
            // kind.
            Assert.Equal(TicketingKind.SpsActivityTypeTicket, TicketingUtil.LoadTicketingInfo(Incident).Data.Kind);
            // The transmutation also adds exactly one row for the object in SPSActivityTypeTicket.
            Assert.Equal(1, Convert.ToInt32(DataLayerUtils.LoadSqlTable("SELECT COUNT(*) AS N FROM SPSActivityTypeTicket WHERE ID = '" + Incident + "'").Data.Rows[0][0]));
        }

        [Fact]
        public void No_transmutation_to_the_same_kind_or_to_a_kind_that_is_not_incident_like()
        {
            Assert.StartsWith("No transmutation needed", TicketingUtil.TransmuteIfNeeded(Incident, TicketingKind.SpsActivityTypeIncident, null).Message);
            Assert.StartsWith("No transmutation needed", TicketingUtil.TransmuteIfNeeded(Incident, TicketingKind.SvmKbArticleType, null).Message);
            // After both refusals the kind is still incident, so neither call wrote anything.
            Assert.Equal(TicketingKind.SpsActivityTypeIncident, TicketingUtil.LoadTicketingInfo(Incident).Data.Kind);
        }
    }
}
