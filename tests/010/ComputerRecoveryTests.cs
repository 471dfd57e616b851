/*
 * Recovers a computer for the fixture's incident and checks the request row written for the
 * distribution connector.
 */
using System;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Recovering a computer from one of its recovery images through the distribution connector.</summary>
    public class ComputerRecoveryTests : Part010Fixture
    {
        private static readonly Guid Computer = new Guid("10000000-0000-4000-8f40-000000000043");

        [Fact]
        public void RecoverTakesTheNamedImageOfTheComputer()
        {
            var incidents = Service<IIncidentManagementService>();
            // IMG-2 belongs to this computer, so a Recover request with that image ID is stored.
            incidents.RecoverComputer(new RecoverComputerInfo { TicketObjectId = Incident, ComputerID = Computer, ImageID = "IMG-2" });

            Assert.Equal("IMG-2", Scalar($"SELECT ImageID FROM EmpirumConnectorRequest WHERE Action = 'Recover' AND ComputerID = '{Computer}'"));
            // IMG-9 is not one of the computer's images, so the service throws instead of storing
            // a request.
            Assert.Throws<Valnonex.Common.ServiceManagerException>(() =>
                incidents.RecoverComputer(new RecoverComputerInfo { TicketObjectId = Incident, ComputerID = Computer, ImageID = "IMG-9" }));
        }
    }
}
