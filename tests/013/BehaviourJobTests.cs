/*
 * Saves, modifies and removes assignment groups through the generic record repository, passing a
 * dialog context whose JSON names added and removed computer relations. Invalid records are
 * refused with PandoraException keys for a taken name, for an end before the start, and for
 * postponing without a revoke limit. Valid saves are checked for their effect on the stub server:
 * creation, device assignment, distribution options, activation and deletion.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.Contracts.Entities;
using Xunit;

namespace Valnonex.Tests.Part013
{
    /// <summary>Saving and removing assignment groups through the record repository runs the module's behaviour.</summary>
    public class BehaviourJobTests : Part013Fixture
    {
        /// <summary>
        /// Computer object id added as a relation; after saving, the server assignment lists client
        /// id 1001 for it.
        /// </summary>
        private const string PcFragment = "13000000-0000-4000-9d01-000000000001";

        private IRecordRepository<UEMGroupAssignmentType> Repository
            => Container.Get<IGenericRecordRepositoryProvider>().GetRepository<UEMGroupAssignmentType>("UEMGroupAssignmentType");

        /// <summary>
        /// Quote turns null into an empty string, so Dialog() yields empty relation arrays and
        /// Dialog(PcFragment) yields one added computer.
        /// </summary>
        private static DialogActionContext Dialog(string addedComputer = null, string removedComputer = null)
            => new DialogActionContext(Guid.NewGuid(), "{\"UEMGroupAssignmentClass\":{\"Computers\":{\"AddedRelations\":[" + Quote(addedComputer) + "],\"RemovedRelations\":[" + Quote(removedComputer)
                + "]},\"Services\":{\"AddedRelations\":[],\"RemovedRelations\":[]}}}");

        private static string Quote(string id) => id == null ? "" : "\"" + id + "\"";

        /// <summary>
        /// Returns an unsaved record with status, distribution options and action options filled
        /// in; callers change fields before Add.
        /// </summary>
        private UEMGroupAssignmentType NewGroup(string name, int status)
        {
            var record = Repository.GetNewRecord();
            record.UEMGroupAssignmentClass.Name = name;
            record.UEMGroupAssignmentClass.Status = status;
            record.UEMGroupDistributionOptions.Commands = 2;
            record.UEMGroupDistributionOptions.RolloutStartmode = 1;
            record.UEMGroupDistributionOptions.RolloutStart = DateTime.UtcNow.AddDays(-3);
            record.UEMGroupEmpirumActionOptions.Software = true;
            return record;
        }

        [Fact]
        public void SavingANewGroupCreatesItOnTheServerAssignsAndActivates()
        {
            AddServerDevicesAndPackages();
            var record = NewGroup("Branch", 2);
            Repository.Add(record, Dialog(PcFragment));

            var stored = StoredGroup(record.Id);
            // Although NewGroup set a start three days back, the stored record reads it as null
            // after saving.
            Assert.Null(Repository.Get(record.Id).UEMGroupDistributionOptions.RolloutStart);
            Assert.Contains("1001", Server.Assignments[stored.EmpirumId.ToString()]);
            Assert.NotNull(Server.GroupOptions[stored.EmpirumId.ToString()]);
            // Exactly one server action, the activation, follows the save.
            Assert.StartsWith("Activate Group", Server.ActionLog.Single());
        }

        [Fact]
        public void ANameInUseIsRefused()
        {
            // The name Pilot already belongs to a seeded group.
            var ex = Assert.Throws<PandoraException>(() => Repository.Add(NewGroup("Pilot", 0), Dialog()));
            Assert.Equal("AssignmentGroupValidationNameExistMessage", ex.Message);
        }

        [Fact]
        public void AnEndBeforeTheStartIsRefused()
        {
            var record = NewGroup("Late", 0);
            record.UEMGroupDistributionOptions.RolloutStartmode = 2;
            record.UEMGroupDistributionOptions.RolloutStart = DateTime.UtcNow.AddDays(2);
            record.UEMGroupDistributionOptions.RolloutEndmode = 1;
            record.UEMGroupDistributionOptions.RolloutEnd = DateTime.UtcNow.AddDays(1);
            // A start two days ahead and an end one day ahead put the end before the start.
            Assert.Equal("AssignmentGroup_RolloutStartEnd", Assert.Throws<PandoraException>(() => Repository.Add(record, Dialog())).Message);
        }

        [Fact]
        public void PostponingNeedsARevokeLimit()
        {
            var record = NewGroup("Postpone", 0);
            record.UEMGroupDistributionOptions.UserCanPostpone = 1;
            // Postponing is enabled with no revoke count set, which is refused.
            Assert.Equal("AssignmentGroup_UserCanPostpone_RevokeCount", Assert.Throws<PandoraException>(() => Repository.Add(record, Dialog())).Message);
        }

        [Fact]
        public void ModifyingToReadyActivatesAndRemovingDeletesOnTheServer()
        {
            AddServerDevicesAndPackages();
            var record = NewGroup("Branch", 0);
            Repository.Add(record, Dialog());
            // Saving with status 0 activates nothing on the server.
            Assert.Empty(Server.ActionLog);

            // Reloaded so Modify works on the stored state; Modify takes the record by ref.
            record = Repository.Get(record.Id);
            record.UEMGroupAssignmentClass.Status = 2;
            Repository.Modify(ref record, Dialog(PcFragment));
            var stored = StoredGroup(record.Id);
            Assert.StartsWith("Activate Group", Server.ActionLog.Single());
            Assert.Contains("1001", Server.Assignments[stored.EmpirumId.ToString()]);

            Repository.Remove(Repository.Get(record.Id), new BehaviorActionContext());
            // Removing the record deletes the group object from the server.
            Assert.False(Server.Objects.ContainsKey(stored.EmpirumId.ToString()));
        }
    }
}
