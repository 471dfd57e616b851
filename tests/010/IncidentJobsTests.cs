/*
 * Calls incident services taken from the fixture's container and checks the outcome in the
 * incident and journal tables or in the returned objects. Each proposal call changes a status
 * column and writes a journal entry, so both are checked. The last test casts the IIncidentService
 * it gets to IncidentServiceNew in order to call GetStatus.
 */
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.MasterData.ServiceContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The incident facade (status), the major incident proposal (also of an incident made by Create), the reset account check and the close dialog (affected asset and service).</summary>
    public class IncidentJobsTests : Part010Fixture
    {
        /// <summary>
        /// Service is called on each access rather than cached in a field.
        /// </summary>
        private IIncidentManagementService Incidents => Service<IIncidentManagementService>();

        [Fact]
        public void DeclineProposeMajorSetsTheStatusAndWritesTheJournal()
        {
            Incidents.DeclineProposeMajor(Incident);

            // The journal row is found by the incident's object ID, and its action is compared as
            // a stored number.
            Assert.Equal(2L, Convert.ToInt64(Scalar($"SELECT MajorIncidentProposalStatus FROM SPSActivityClassIncident WHERE [Expression-ObjectID] = '{Incident}'")));
            Assert.Equal(98L, Convert.ToInt64(Scalar($"SELECT Action FROM JournalEntry WHERE ObjectID = '{Incident}'")));
            Assert.Throws<ArgumentException>(() => Incidents.DeclineProposeMajor(Guid.Empty));
        }

        [Fact]
        public void ProposeMajorOnAnIncidentMadeByCreateStoresTheProposal()
        {
            // Create returns the new incident's ID, which the SQL below uses as its
            // Expression-ObjectID.
            var id = Service<ITicketManagementService>().Create(TicketType.Incident, new TicketCreateInfo { User = User, Impact = 2, Urgency = 2 });

            Incidents.ProposeMajor(id, new ProposeMajorIncidentInfo { ProposalSource = 2, Comment = "also down" });

            // A fresh proposal leaves status 0, keeps source 2 as given and journals action 97,
            // unlike the 98 written when declining.
            Assert.Equal(0L, Convert.ToInt64(Scalar($"SELECT MajorIncidentProposalStatus FROM SPSActivityClassIncident WHERE [Expression-ObjectID] = '{id}'")));
            Assert.Equal(2L, Convert.ToInt64(Scalar($"SELECT MajorIncidentProposalSource FROM SPSActivityClassIncident WHERE [Expression-ObjectID] = '{id}'")));
            Assert.Equal(97L, Convert.ToInt64(Scalar($"SELECT Action FROM JournalEntry WHERE ObjectID = '{id}'")));
        }

        [Fact]
        public void SwitchToMajorWithoutSummaryOrAvailabilityCenterMarksTheIncident()
        {
            // With VisibleInSac false and no summary, the switch only has to set the MajorIncident
            // flag.
            Incidents.SwitchToMajor(Incident, new MarkAsMajorIncidentInfo { VisibleInSac = false });

            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT MajorIncident FROM SPSActivityClassIncident WHERE [Expression-ObjectID] = '{Incident}'")));
        }

        [Fact]
        public void CheckResetAccountRefusesNonIncidentsAndIncidentsWithoutAccount()
        {
            // The type name travels with the ID, and a group ticket fails the incident check.
            var problem = Incidents.CheckResetAccount(Problem1, "SPSActivityTypeGroupTicket");
            Assert.False(problem.IsValid);
            Assert.Contains("not an incident", problem.Message);

            var incident = Incidents.CheckResetAccount(Incident, "SPSActivityTypeIncident");
            Assert.False(incident.IsValid);
            Assert.Equal("ActionDisabled.Message", incident.Message);
        }

        [Fact]
        public void AffectedAssetWinsOverTheTicketAssetAndTheServiceFallsBack()
        {
            var helper = Service<ICloseTicketHelperService>();

            // The asset comes from the affected asset rather than the ticket's own, while the
            // service falls back when the incident names none.
            var affected = helper.GetAffectedByIncident(Incident);

            Assert.Equal(new Guid("10000000-0000-4000-8f16-000000000002"), affected.AssetId);
            Assert.Equal(new Guid("10000000-0000-4000-8f17-000000000001"), affected.ServiceId);
            Assert.Null(helper.GetAffectedByIncident(Problem1));
        }

        [Fact]
        public void GetStatusReadsTheIncidentStateAndMinusOneForNone()
        {
            var incidents = (Valnonex.ServiceManager.BizLogic.Services.IncidentServiceNew)Service<IIncidentService>();

            // An existing incident returns its stored state, 200 here, and an unknown ID returns
            // -1 instead of throwing.
            Assert.Equal(200, incidents.GetStatus(new Guid("10000000-0000-4000-8f15-000000000001")));
            Assert.Equal(-1, incidents.GetStatus(Guid.NewGuid()));
        }
    }
}
