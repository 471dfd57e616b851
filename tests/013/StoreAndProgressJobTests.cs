/*
 * Covers the service store side: assignment group storage, group actions and the record they
 * leave, the rollout progress calculations and the deletion of a device both in the console and on
 * the server. Progress services compute tables from stored assignments and must run in order:
 * per-device before the group summary, per-object before the object totals, and per-device before
 * the device totals. Clean empties the computed rows. Expected percentages follow from the seeded
 * assignments, e.g. 1 of 2 devices gives 50.
 */
using System;
using System.Linq;
using Valnonex.Pandora.Contracts.DeleteEntity;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.Actions.ServiceStore.AssignmentGroup;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class StoreAndProgressJobTests : Part013Fixture
    {
        [Fact]
        public void StoreGroups_InsertUpdateAndDelete()
        {
            var service = new ServiceStoreAssignmentGroupService(Container);
            var id = Guid.NewGuid();
            // A group is stored with nested distribution and action options; the OS flag is read
            // back to show the options survive the round trip.
            service.Insert(new UEMAssignmentGroupDomain
            {
                ObjectID = id, Name = "Lab", Status = UEMAssignmentGroupStatusDomain.InEditing,
                DistributionOptions = new DistributionOptionsDomain { Scheduler = new SchedulerDomain() },
                UEMAssignmentGroupOptions = new UEMAssignmentGroupActionOptionsDomain { OS = true }
            });
            var stored = service.GetByName("Lab");
            Assert.Equal(id, stored.ObjectID);
            Assert.True(stored.UEMAssignmentGroupOptions.OS);

            stored.Description = "lab machines";
            // A new EmpirumId is set as well, so Update is exercised with a linked server id.
            stored.EmpirumId = Guid.NewGuid();
            service.Update(stored);
            Assert.Equal("lab machines", service.Get(id.ToString()).Description);

            service.Delete(id.ToString());
            Assert.Null(service.Get(id.ToString()));
            // After the delete only the two seeded groups remain.
            Assert.Equal(2, service.GetAll().Count());
        }

        [Fact]
        public void StoreActions_AssignAndUnassignSoftware()
        {
            var provider = new ServiceStoreAssignmentGroupsActionsProvider(Container);
            // A JSON array with one id; Guid concatenation gives the hyphenated form.
            var software = "[\"" + S2 + "\"]";
            provider.ExecuteAction("assign-softwares-to-assignment-groups", new[] { G2 }, software);
            Assert.Equal(S2, new ServiceStoreSoftwareService(Container).GetByGroupId(G2).Single().ObjectID);

            provider.ExecuteAction("unassign-softwares-from-assignment-groups", new[] { G2 }, software);
            Assert.Empty(new ServiceStoreSoftwareService(Container).GetByGroupId(G2));
            // The insert-assignment-group action returns an empty result here.
            Assert.Empty(provider.ExecuteAction("insert-assignment-group", new[] { G2 }, null));
        }

        [Fact]
        public void ExecutedActionsAreSaved()
        {
            // Even an empty id list runs the action, which is enough for a row to be written.
            new ServiceStoreAssignmentGroupsActionsProvider(Container).ExecuteAction("assign-softwares-to-assignment-groups", new[] { G2 }, "[]");
            // Each executed action is recorded in UEMActionDetailsClass; Single shows exactly one
            // row for one call.
            var rows = Container.Get<IDbProvider>().ExecuteQuery("SELECT ActionName, ActionStatus, Active FROM UEMActionDetailsClass");
            // The assertion compares the stored action name exactly, character for character.
            Assert.Equal("Assign software packages to assignmment group on ServiceStore Server", rows.Rows.Cast<System.Data.DataRow>().Single()["ActionName"]);
        }

        [Fact]
        public void RolloutProgress_PerDeviceAndGroupSummary()
        {
            var perDevice = new ServiceStoreDeviceRolloutProgressPerAssignmentGroupService();
            // Only G1's devices are calculated.
            perDevice.CalculateByGroups(new[] { G1 });

            var rows = perDevice.GetByGroups(new[] { G1 }).ToList();
            Assert.Equal(2, rows.Count);
            // D1 has 50 percent of G1's packages installed, while D3 has none.
            Assert.Equal(50m, rows.Single(r => r.ObjectID == D1).RolloutProgressValues.Progress);
            Assert.Equal(0, rows.Single(r => r.ObjectID == D3).RolloutProgressValues.Installed);

            var general = new ServiceStoreGroupRolloutProgressGeneralService(perDevice);
            // The summary is built from the per-device rows passed in the constructor, so the
            // per-device calculation must run first.
            general.Calculate(new[] { G1 });
            var summary = general.Get().Single();
            Assert.Equal(G1, summary.SysObjectID);
            Assert.Equal(1, summary.PartiallyCompleteAbsolute);
            Assert.Equal(1, summary.NotStartedAbsolute);
            // NotStarted is a percentage of G1's two devices: 1 of 2 gives 50, beside the absolute
            // count of 1.
            Assert.Equal(50m, summary.NotStarted);

            // Recalculating replaces the rows instead of adding to them, so the count stays at 2.
            perDevice.CalculateByGroups(new[] { G1 });
            Assert.Equal(2, perDevice.Get().Count());
            perDevice.Clean();
            general.Clean();
            Assert.Empty(perDevice.Get());
            Assert.Empty(general.Get());
        }

        [Fact]
        public void StoreGroups_CleanRelationsDropsTheGroupsProgressRows()
        {
            var perDevice = new ServiceStoreDeviceRolloutProgressPerAssignmentGroupService();
            perDevice.CalculateByGroups(new[] { G1 });
            // The group is read fresh from the store; cleaning its relations also removes the
            // progress rows computed for it.
            new ServiceStoreAssignmentGroupService(Container).CleanRelations(StoredGroup(G1));
            Assert.Empty(perDevice.Get());
        }

        [Fact]
        public void RolloutProgress_PerSoftwareAndOverall()
        {
            var perObject = new ServiceStoreObjectRolloutProgressPerAssignmentGroupService();
            perObject.Calculate();
            var rows = perObject.Get().ToList();
            // Per software, S1 is at 50 percent and S2 at 0.
            Assert.Equal(50m, rows.Single(r => r.ObjectID == S1).RolloutProgressValues.Progress);
            Assert.Equal(0m, rows.Single(r => r.ObjectID == S2).RolloutProgressValues.Progress);

            var objects = new ServiceStoreObjectRolloutProgressGeneralService();
            objects.Calculate();
            // Total 2 counts the devices S1 is rolled out to.
            Assert.Equal(2, objects.Get(new[] { S1 }).Single().RolloutProgressValues.Total);

            // The device totals read per-device rows, so those are calculated first with a new
            // service.
            new ServiceStoreDeviceRolloutProgressPerAssignmentGroupService().Calculate();
            var devices = new ServiceStoreDeviceRolloutProgressGeneralService();
            devices.Calculate();
            Assert.Equal(50m, devices.Get(new[] { D1 }).Single().RolloutProgressValues.Progress);
            objects.Clean();
            devices.Clean();
            perObject.Clean();
            // After Clean, Get still returns an entry for the requested device, but its values are
            // null.
            Assert.Null(devices.Get(new[] { D1 }).Single().RolloutProgressValues.Total);
        }

        [Fact]
        public void RolloutProgress_StoredPercentagesKeepTheirFraction()
        {
            // G1 gets PC-004 as third device, G2 gets PC-001 and Browser: Editor is on 1 of 3 devices,
            // PC-001 has 1 of 3 packages, 1 of G1's 3 devices is partially complete.
            var provider = new ServiceStoreAssignmentGroupsActionsProvider(Container);
            // The fourth seeded device joins G1, giving G1 three devices.
            provider.ExecuteAction("assign-devices-to-assignment-groups", new[] { G1 }, "[\"13000000-0000-4000-9d00-000000000004\"]");
            provider.ExecuteAction("assign-devices-to-assignment-groups", new[] { G2 }, "[\"" + D1 + "\"]");
            provider.ExecuteAction("assign-softwares-to-assignment-groups", new[] { G2 }, "[\"" + S2 + "\"]");
            var perDevice = new ServiceStoreDeviceRolloutProgressPerAssignmentGroupService();
            // Calculations run in dependency order: per-device, group summary, per-object, object
            // totals, then device totals.
            perDevice.Calculate();
            var groups = new ServiceStoreGroupRolloutProgressGeneralService(perDevice);
            groups.Calculate();
            new ServiceStoreObjectRolloutProgressPerAssignmentGroupService().Calculate();
            var objects = new ServiceStoreObjectRolloutProgressGeneralService();
            objects.Calculate();
            var devices = new ServiceStoreDeviceRolloutProgressGeneralService();
            devices.Calculate();

            // Editor on 1 of 3 devices is 33.333…, which rounds to 33.33; a whole-number store
            // would give 33.
            Assert.Equal(33.33m, Math.Round(objects.Get(new[] { S1 }).Single().RolloutProgressValues.Progress.Value, 2));
            Assert.Equal(33.33m, Math.Round(devices.Get(new[] { D1 }).Single().RolloutProgressValues.Progress.Value, 2));
            // The device service reads the same stored progress value for D1.
            Assert.Equal(33.33m, Math.Round(new ServiceStoreDeviceService(Container).Get(D1.ToString()).RolloutProgressValues.Progress.Value, 2));
            // One of G1's three devices is partially complete, so the stored share is 33.33 after
            // rounding.
            Assert.Equal(33.33m, Math.Round(groups.Get().Single(g => g.SysObjectID == G1).PartiallyComplete.Value, 2));
        }

        [Fact]
        public void RolloutProgress_OverallCalculateAndGetCoverEveryItemAfterASelection()
        {
            new ServiceStoreObjectRolloutProgressPerAssignmentGroupService().Calculate();
            var objects = new ServiceStoreObjectRolloutProgressGeneralService();
            // A calculation for S2 alone runs first, so the later full run must not be limited by
            // that earlier selection.
            objects.Calculate(new[] { S2 });
            objects.Calculate();
            Assert.Equal(2, objects.Get(new[] { S1 }).Single().RolloutProgressValues.Total);
            // Both software packages reach Total 2 after the full run.
            Assert.Equal(2, objects.Get().Count(o => o.RolloutProgressValues.Total == 2));
        }

        [Fact]
        public void DeviceRemovedInTheConsoleIsDeletedOnTheServer()
        {
            AddServerDevicesAndPackages();
            // The generic repository of computer records lets removal run through the console's
            // delete path.
            var computers = Container.Get<IGenericRecordRepositoryProvider>().GetRepository("SPSComputerType");

            // A removal requested by the Asset application leaves server computer 1003 in place.
            computers.Remove(computers.Get(D3), new BehaviorActionContext { Data = new DeleteEntityObjectsRequest { Application = "Asset" } });
            Assert.True(Server.Objects.ContainsKey("1003"));
            computers.Remove(computers.Get(D1), new BehaviorActionContext { Data = new DeleteEntityObjectsRequest { Application = "UEM" } });
            // A removal requested by the UEM application deletes client 1001 from the server as
            // well.
            Assert.False(Server.Objects.ContainsKey("1001"));
            Assert.Null(new ServiceStoreDeviceService(Container).Get(D1.ToString()));
        }
    }
}
