/*
 * Checks workspace listing and lookup through IWorkspaceService and ticket classification through
 * ITicketClassificationService. Both services are resolved from the fixture and run against the
 * fixture's user, workspace, category and role.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Workspaces and ticket classification (through the cloud service stand-in).</summary>
    public class WorkspaceAndClassificationTests : Part010Fixture
    {
        [Fact]
        public void WorkspacesWithTheirCategoriesAndRoles()
        {
            var service = Service<IWorkspaceService>();
            var all = service.GetWorkspaces(User, true);

            Assert.Equal(new[] { "HR", "IT" }, all.Select(w => w.Title).OrderBy(t => t));
            var it = service.GetWorkspaceById(WorkspaceIt);
            Assert.Equal(new[] { Category }, it.Categories);
            Assert.Equal(new[] { Role }, it.Roles);
            Assert.Equal(WorkspaceVisibility.Public, it.Visibility);
            // An empty user ID is rejected with ArgumentException rather than answered with an
            // empty list.
            Assert.Throws<ArgumentException>(() => service.GetWorkspaces(Guid.Empty));
        }

        [Fact]
        public void ClassifyTicketPicksTheHighestScore()
        {
            // ClassifyTicket is asynchronous, and the test blocks on it with
            // GetAwaiter().GetResult(), which rethrows the original exception instead of wrapping
            // it in an AggregateException.
            var result = Service<ITicketClassificationService>().ClassifyTicket(new TicketClassificationRequest
            {
                TicketSubject = "Printer broken",
                TicketDescription = "The printer is not working and shows an error"
            }).GetAwaiter().GetResult();

            Assert.Equal("SPSActivityTypeIncident", result.ComputedType);
            Assert.True(result.Score > 0.5);
        }
    }
}
