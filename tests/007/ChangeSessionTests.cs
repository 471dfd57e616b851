/*
 * Tests how SolutionBuilderChangeObserver records changes into a designer's change session, which
 * is read back through SolutionBuilderChangeSessionService or the repository. A session must first
 * be opened with StartSession; without one, observed changes are not kept. In these tests
 * UpdateData records an Insert when only its first argument is given and a Delete when only its
 * second is given. Later changes to the same object are merged into its existing entry. Pickup
 * changes are found by comparing an original DataTable with an edited copy.
 */
extern alias p007;
using System;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using p007::Valnonex.Pandora.BizLogic.ChangeSession;
using p007::Valnonex.Pandora.Persistence;
using p007::Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class ChangeSessionTests : Part007Fixture
    {
        private readonly User _designer = new User { UserId = U1, IsDevelopmentMode = true };

        /// <summary>
        /// Each access creates a new repository over the same Db, so session state lives in the
        /// database, not in a repository instance.
        /// </summary>
        private SolutionBuilderChangeSessionRepository Repository => new SolutionBuilderChangeSessionRepository(Db);

        /// <summary>
        /// Wraps an SPSObject of the navigation item type, with the given id, into a DbRecord whose
        /// adapter exposes it to the observer.
        /// </summary>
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
            // The display strings come from the seeded items N1 and N2, listed in the order the
            // changes were made.
            Assert.Equal(new[] { "Tickets", "Reports" }, objects.Select(o => o.DisplayString).ToArray());
        }

        [Fact]
        public void UpdateData_WithoutSessionRecordsNothing()
        {
            var service = new SolutionBuilderChangeSessionService(Repository, _designer, Container);
            new SolutionBuilderChangeObserver(_designer, Repository).UpdateData(NavigationItem(N1), null);

            Assert.False(service.IsSessionOpened());
            // With no session opened, GetSessionInfo returns null rather than an empty session.
            Assert.Null(service.GetSessionInfo());
        }

        [Fact]
        public void UpdateData_LaterUpdatesOfADeletedObjectAreIgnored()
        {
            new SolutionBuilderChangeSessionService(Repository, _designer, Container).StartSession();
            var observer = new SolutionBuilderChangeObserver(_designer, Repository);

            observer.UpdateData(null, NavigationItem(N2));
            // After a delete, a further update of the same object adds nothing, so only the delete
            // entry remains.
            observer.UpdateData(NavigationItem(N2), NavigationItem(N2));

            Assert.Single(Repository.GetUserSession(U1).Objects);
        }

        [Fact]
        public void UpdateData_DeletingAnUpdatedObjectLeavesOneDeleteRecord()
        {
            new SolutionBuilderChangeSessionService(Repository, _designer, Container).StartSession();
            var observer = new SolutionBuilderChangeObserver(_designer, Repository);

            observer.UpdateFragment(N2, "PDRNavigationItemType", N2, "PDRNavigationItemClassBase", false, "Title");
            // An earlier update followed by a delete collapses into one entry, whose change type
            // is Delete.
            observer.UpdateData(null, NavigationItem(N2));

            Assert.Equal(SolutionBuilderChangeType.Delete, Repository.GetUserSession(U1).Objects.Single().ChangeType);
        }

        /// <summary>
        /// Builds a pickup table with Id, Owner, Lcid and Name columns. AcceptChanges marks the
        /// rows as unchanged, so rows that are added or edited later in a copy stand apart by their
        /// row state.
        /// </summary>
        private static DataTable PickupTable(string name, params object[][] rows)
        {
            var table = new DataTable(name);
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("Owner", typeof(Guid));
            table.Columns.Add("Lcid", typeof(int));
            table.Columns.Add("Name", typeof(string));
            foreach (var row in rows) table.Rows.Add(row);
            table.AcceptChanges();
            return table;
        }

        [Fact]
        public void UpdatePickupData_KeepsTheInsertsOfAddedRowsAndSavesLocalizedChanges()
        {
            new SolutionBuilderChangeSessionService(Repository, _designer, Container).StartSession();
            var observer = new SolutionBuilderChangeObserver(_designer, Repository);
            var pickup = new ObjectClassSchema { Id = Guid.NewGuid(), InternalName = "PDRPriorityPickup", DisplayName = "Priority" };
            Guid kept = Guid.NewGuid(), added = Guid.NewGuid(), owner = Guid.NewGuid();

            var original = PickupTable("PDRPriorityPickup", new object[] { kept, owner, 0, "Low" });
            var current = original.Copy();
            current.Rows.Add(added, owner, 0, "High");
            observer.UpdatePickupData(pickup, original, current);

            // the added row's insert is recorded apart from the pickup's own record
            Assert.Equal(added, Repository.GetUserSession(U1).Objects.Single(o => o.Id != pickup.Id).Fragments.Single().Id);

            // The "-CI" table name and the 1031 locale mark localized rows. Editing Name on the
            // copy produces one CiFragment that lists only the Name attribute.
            var localized = PickupTable("PDRPriorityPickup-CI", new object[] { kept, owner, 1031, "Niedrig" });
            var changed = localized.Copy();
            changed.Rows[0]["Name"] = "Sehr niedrig";
            var localizedPickup = new ObjectClassSchema { Id = Guid.NewGuid(), InternalName = "PDRPriorityPickup", DisplayName = "Priority" };
            observer.UpdatePickupData(localizedPickup, localized, changed);

            Assert.Equal(new[] { "Name" }, Repository.GetUserSession(U1).Objects.Single(o => o.Id == localizedPickup.Id).CiFragments.Single().Attributes);
        }
    }
}
