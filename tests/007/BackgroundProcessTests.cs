/*
 * Tests BackgroundProcessManager over the AsyncOperation table, acting for a user built from a
 * Guid and role Guids. Stored operations are started, updated, finished and cancelled by their id.
 * StartNew runs an action that the test waits on. Which operations are listed depends on the
 * user's roles, and constructing a manager removes operations that finished more than a day ago.
 */
extern alias p007;
using System;
using System.Linq;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.BizLogic;
using p007::Valnonex.Pandora.BizLogic;
using BackgroundProcessManager = p007::Valnonex.Pandora.BizLogic.BackgroundProcessManager;
using Valnonex.Pandora.BizLogic.BackgroundProcessLocalization;
using p007::Valnonex.Pandora.BizLogic.BackgroundProcessLocalization;
using p007::Valnonex.Pandora.Persistence;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class BackgroundProcessTests : Part007Fixture
    {
        /// <summary>
        /// Upper-casing shows whether a returned string went through localization: the stored name
        /// "Export" comes back as "EXPORT". A null value stays null.
        /// </summary>
        private sealed class Upper : IStringLocalizer
        {
            public string LocalizeString(string valueToLocalize) => valueToLocalize?.ToUpperInvariant();
        }

        /// <summary>
        /// User.Roles holds strings, so the role Guids are converted before the user is built.
        /// </summary>
        private BackgroundProcessManager Manager(Guid user, params Guid[] roles) =>
            new BackgroundProcessManager(new User { UserId = user, Roles = roles.Select(r => r.ToString()).ToArray() }, new AsyncOperationRepository(Db), Caches, new Upper());

        [Fact]
        public void StoredOperationIsFollowedByItsStarterUntilFinished()
        {
            var manager = Manager(U1);
            // The arguments are the operation name, a status message and a cancel address. The
            // returned id is what every later call uses.
            var id = manager.StartOperation("Export", "starting", "/cancel");
            manager.UpdateOperation(id, "half", 50);

            var info = manager.GetProcessInfos().Single(p => p.Id == id);
            Assert.Equal("EXPORT", info.OperationName);
            Assert.Equal(50, info.Progress);
            Assert.False(info.IsFinished);

            manager.FinishOperation(id, "done");
            info = manager.GetProcessInfos().Single(p => p.Id == id);
            // Finishing sets progress to 100 whatever the last reported value was (50 here), and
            // marks the operation finished.
            Assert.Equal(100, info.Progress);
            Assert.True(info.IsFinished);
        }

        [Fact]
        public void ProcessWhoseActionFailsIsFinished()
        {
            var manager = Manager(U1);
            // The action throws. The loop waits at most 50 × 100 ms = 5 s for the process to
            // report finished, then asks the manager again by id.
            var process = manager.StartNew(p => throw new InvalidOperationException("failed"));

            for (var i = 0; i < 50 && !process.IsFinished; i++) System.Threading.Thread.Sleep(100);
            Assert.True(manager.GetProcess(process.Id).IsFinished);
        }

        [Fact]
        public void OperationsSharedWithARoleAreSeenByItsMembersOnly()
        {
            var shared = Id("8f70", 1);
            // The same user U1 sees the shared seeded operation with role R2 but not with R1, so
            // visibility comes from the role here.
            Assert.Contains(Manager(U1, R2).GetProcessInfos(), p => p.Id == shared);
            Assert.DoesNotContain(Manager(U1, R1).GetProcessInfos(), p => p.Id == shared);
        }

        [Fact]
        public void CancellingAStoredOperationRequestsCancellation()
        {
            var manager = Manager(U1);
            var id = manager.StartOperation("Import", "running", "/cancel");

            Assert.True(manager.CancelProcess(id));
            // Cancelling returns true and keeps the operation listed, with status
            // CancellationRequested rather than removing it.
            Assert.Equal(AsyncOperationStatus.CancellationRequested, manager.GetProcessInfos().Single(p => p.Id == id).OperationStatus);
        }

        [Fact]
        public void OperationsFinishedMoreThanADayAgoAreRemoved()
        {
            // the seeded old operation finished in 2020, the shared one still runs; a new manager cleans up when created
            Manager(U2);
            Assert.Empty(Db.ExecuteQuery("SELECT ID FROM AsyncOperation WHERE ID = @id", ("@id", Id("8f70", 2))).Rows);
            Assert.Single(Db.ExecuteQuery("SELECT ID FROM AsyncOperation WHERE ID = @id", ("@id", Id("8f70", 1))).Rows);
        }
    }
}
