/*
 * Tests which workspaces IWorkspaceService lists for different users, how the current workspace
 * follows a request header, and what MoveToWorkspace writes to the database. Some tests change
 * rows with raw SQL before calling the service. The results are then read back with Scalar
 * queries, so those tests assert on stored columns rather than on returned objects.
 */
using System;
using System.Linq;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Valnonex.WebApi.Contracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The workspaces a user sees through the roles, the current workspace of the request, moving tickets to a workspace.</summary>
    public class WorkspaceRoleTests : Part010Fixture
    {
        /// <summary>
        /// Two more user IDs besides the fixture's User: the first is expected to see both
        /// workspaces, the second only IT.
        /// </summary>
        private static readonly Guid Berg = new Guid("06000000-0000-4000-8f01-000000000002");
        private static readonly Guid Other = new Guid("06000000-0000-4000-8f01-000000000003");

        private IWorkspaceService Workspaces => Service<IWorkspaceService>();

        [Fact]
        public void RestrictedWorkspacesShowToTheirRolesManagerAndMembers()
        {
            Assert.Equal(new[] { "HR", "IT" }, Workspaces.GetWorkspaces(User, false).Select(w => w.Title).OrderBy(t => t));
            Assert.Equal(new[] { "HR", "IT" }, Workspaces.GetWorkspaces(Berg, false).Select(w => w.Title).OrderBy(t => t));
            // The third user gets only IT, so whether HR is listed depends on who asks.
            Assert.Equal(new[] { "IT" }, Workspaces.GetWorkspaces(Other, false).Select(w => w.Title));
        }

        [Fact]
        public void AWorkspaceOfAnotherVisibilityIsNotShownToTheRolesMembers()
        {
            // Sets HR's Visibility column to 3 directly, after which the first of the extra users
            // no longer gets HR.
            Stubs.Data.SqlDb.Execute("UPDATE ESMWorkspaceClassBase SET Visibility = 3 WHERE Title = 'HR'", null);

            Assert.Equal(new[] { "IT" }, Workspaces.GetWorkspaces(Berg, false).Select(w => w.Title));
        }

        [Fact]
        public void TheCurrentWorkspaceIsTheOneTheRequestNames()
        {
            // Before the header is set, no current workspace is resolved and null comes back.
            Assert.Null(Workspaces.GetUserCurrentWorkspace());
            RequestPropertiesProvider.SetHeader("mx-user-current-workspace", WorkspaceIt.ToString());
            try
            {
                Assert.Equal("IT", Workspaces.GetUserCurrentWorkspace().Title);
            }
            finally
            {
                // Clearing the header in finally keeps it from staying set after this test, even
                // when the assertion fails.
                RequestPropertiesProvider.SetHeader("mx-user-current-workspace", null);
            }
        }

        [Fact]
        public void AMovedTicketTakesTheCategoryAndTheParentCategorysRole()
        {
            var printers = new Guid("10000000-0000-4000-8f30-000000000011");
            // Moves the fixture's incident into IT under a category given by ID; the checks then
            // read the activity row back by its [Expression-ObjectID].
            Workspaces.MoveToWorkspace(new MoveToWorkspaceRequest { ObjectIds = new[] { Incident }, Category = printers, TargetWorkspaceId = WorkspaceIt, Comment = "belongs to IT" });

            Assert.Equal(printers.ToString(), Convert.ToString(Scalar($"SELECT Category FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'")), true);
            Assert.Equal(Role.ToString(), Convert.ToString(Scalar($"SELECT RecipientRole FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'")), true);
            // The move also writes a journal entry for the incident, expected with Action 110.
            Assert.Equal(110L, Convert.ToInt64(Scalar($"SELECT Action FROM JournalEntry WHERE ObjectID = '{Incident}'")));
        }

        [Fact]
        public void ATicketWhoseCategoryIsInNoWorkspaceIsMoved()
        {
            Stubs.Data.SqlDb.Execute("INSERT INTO SPSScCategoryClassBase (ID, [Expression-ObjectID], Name) VALUES ('10000000-0000-4000-9400-000000000001', '10000000-0000-4000-9400-000000000002', 'Misc')", null);
            // Points the incident at a newly inserted category that no workspace lists, so the
            // move starts from a ticket outside any workspace.
            Stubs.Data.SqlDb.Execute($"UPDATE SPSActivityClassBase SET Category = '10000000-0000-4000-9400-000000000001' WHERE [Expression-ObjectID] = '{Incident}'", null);

            Workspaces.MoveToWorkspace(new MoveToWorkspaceRequest { ObjectIds = new[] { Incident }, Category = Category, TargetWorkspaceId = WorkspaceIt, Comment = "belongs to IT" });

            Assert.Equal(Category.ToString(), Convert.ToString(Scalar($"SELECT Category FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Incident}'")), true);
        }
    }
}
