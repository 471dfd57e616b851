extern alias p007;
using System;
using System.Linq;
using talnerex.SPS.DataLayer;
using p007::Valnonex.Pandora.BizLogic.ChangeSession;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class ChangeSessionTests : Part007Fixture
    {
        private readonly User _designer = new User { UserId = U1, IsDevelopmentMode = true };

        private SolutionBuilderChangeSessionRepository Repository => new SolutionBuilderChangeSessionRepository(Db);

        private DbRecord NavigationItem(Guid objectId) =>
            new DbRecord { Adapter = new RecordAdapter(new SPSObject(Db.TypeGetIdFromName("PDRNavigationItemType"), objectId, false)) };

        [Fact]
        public void UpdateData_RecordsInsertsAndDeletesIntoTheOpenSession()
        {
            var service = new SolutionBuilderChangeSessionService(Repository, _designer, Container);
            var observer = new SolutionBuilderChangeObserver(_designer, Repository);
            service.StartSession();

            observer.UpdateData(NavigationItem(N1), null);
            observer.UpdateData(null, NavigationItem(N2));

            var objects = service.GetSessionInfo().Objects;
            Assert.Equal(new[] { "Insert", "Delete" }, objects.Select(o => o.ChangeType).ToArray());
            Assert.Equal(new[] { "Tickets", "Reports" }, objects.Select(o => o.DisplayString).ToArray());
        }

        [Fact]
        public void UpdateData_WithoutSessionRecordsNothing()
        {
            var service = new SolutionBuilderChangeSessionService(Repository, _designer, Container);
            new SolutionBuilderChangeObserver(_designer, Repository).UpdateData(NavigationItem(N1), null);

            Assert.False(service.IsSessionOpened());
            Assert.Null(service.GetSessionInfo());
        }

        [Fact]
        public void UpdateData_LaterUpdatesOfADeletedObjectAreIgnored()
        {
            new SolutionBuilderChangeSessionService(Repository, _designer, Container).StartSession();
            var observer = new SolutionBuilderChangeObserver(_designer, Repository);

            observer.UpdateData(null, NavigationItem(N2));
            observer.UpdateData(NavigationItem(N2), NavigationItem(N2));

            Assert.Single(Repository.GetUserSession(U1).Objects);
        }
    }
}
