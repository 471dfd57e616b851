/*
 * Adds a communication to the fixture's incident and checks where it appears in that incident's
 * list.
 */
using System.Linq;
using Valnonex.ServiceManager.BizLogic.Services;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>A communication added to an incident belongs to it.</summary>
    public class AddedCommunicationTests : Part010Fixture
    {
        [Fact]
        public void AnAddedCommunicationIsListedFirst()
        {
            var service = Service<ActivityCommunicationService>();
            var id = service.AddCommunication(Incident, new CommunicationInfoRequest { Message = "Fix deployed", Status = CommunicationUpdateStatus.Green });

            var details = service.GetCommunicationList(Incident).Details;
            // The new ID comes first, ahead of the communication the incident already had under
            // the fixed ID.
            Assert.Equal(new[] { id, new System.Guid("10000000-0000-4000-8f14-000000000001") }, details.Select(d => d.ID));
        }
    }
}
