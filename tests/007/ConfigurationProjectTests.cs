/*
 * Tests configuration project recording and packaging through services resolved from the
 * container, starting from the seeded project P1 and its two changes. SignIn registers the acting
 * designer as the user profile before a service is resolved, so recording, licence checks and
 * change authorship follow that user. Saves through the generic record repositories record changes
 * into the user's active project. The service starts and stops recording, orders and validates
 * changes, finds conflicts and generates packages. Named observers and the change session are
 * exercised directly, and results are read back through the project and session repositories or by
 * querying Db.
 */
extern alias p007;
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using p007::Valnonex.Pandora.BizLogic.ConfigurationProject;
using p007::Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using p007::Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using p007::Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities;
using p007::Valnonex.Pandora.Persistence.Contracts;
using p007::Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.Settings;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Configuration projects (seed block "007 configuration projects"): designer D1 records into project P1, which
    /// holds the update of structure S1 (build 40) and the creation of S2 (build 20, owned by U1); D2 records nothing.
    /// </summary>
    public class ConfigurationProjectTests : Part007Fixture
    {
        /// <summary>
        /// Id formats n as twelve hex digits, so 0x10 ends the Guid in 000000000010 and 0x21 in
        /// 000000000021, matching the seed.
        /// </summary>
        private static readonly Guid P1 = Id("c700", 1), S1 = Id("c700", 0x10), D1 = Id("c700", 0x21), D2 = Id("c700", 0x22);
        private static readonly Guid S1Change = Id("c702", 1), S2Change = Id("c702", 2);

        /// <summary>
        /// Registers the acting designer, with development mode on. The IsRegistered check keeps
        /// the global configuration from being registered twice when it is already in the
        /// container.
        /// </summary>
        private void SignIn(Guid userId)
        {
            Container.RegisterInstance<IPandoraUserProfile>(new User { UserId = userId, IsDevelopmentMode = true });
            // part 001 registers the global configuration in the Host; the export manager's data query service asks for it
            if (!Container.IsRegistered<IGlobalConfiguration>()) Container.RegisterSingletonType<IGlobalConfiguration, GlobalConfiguration>();
        }

        /// <summary>
        /// These properties resolve from the container on every access, so they use the user that
        /// SignIn registered most recently.
        /// </summary>
        private IConfigurationProjectService Service => Container.Get<IConfigurationProjectService>();

        private IConfigurationProjectRepository Projects => Container.Get<IConfigurationProjectRepository>();

        private ISolutionBuilderChangeSessionRepository Sessions => Container.Get<ISolutionBuilderChangeSessionRepository>();

        private IRecordRepository<StructureRecord> Structures => Container.Get<IGenericRecordRepositoryProvider>().GetRepository<StructureRecord>("PDRContentStructureType");

        /// <summary>
        /// Adding the record goes through the save path that records a Create change. The record is
        /// returned so its Id can be looked up in the project.
        /// </summary>
        private StructureRecord AddStructure(string name)
        {
            var record = Structures.GetNewRecord();
            record.Structure.Name = name;
            Structures.Add(record);
            return record;
        }

        [Fact]
        public void StartRecording_IsRefusedWithoutThePackagingLicence()
        {
            SignIn(D2);
            // StartRecording returns without an exception for D2, but no active project results.
            Service.StartRecording(P1);

            Assert.False(Projects.UserHasActiveProject(D2));
        }

        [Fact]
        public void SavingAnObject_RecordsItsChangeIntoTheActiveProject()
        {
            SignIn(D1);
            var added = AddStructure("Intranet");

            // The change is looked up by object id in D1's active project, which the seed already
            // provides.
            var change = Projects.GetActiveProject(D1).Changes.Single(c => c.ObjectId == added.Id);
            Assert.Equal((int)ConfigurationProjectChangeArtifactType.Object, change.ArtifactType);
            Assert.Equal((int)ConfigurationProjectChangeOperation.Create, change.Operation);
            Assert.Equal(D1, change.ChangedBy);
        }

        [Fact]
        public void DeletingAnObject_RecordsTheDeleteWithTheObjectsName()
        {
            SignIn(D1);
            // Removing S1 through the repository adds a delete change that carries S1's name
            // "Portal", next to its seeded update.
            Structures.Remove(Structures.Get(S1));

            var changes = Projects.GetProject(P1).Changes.Where(c => c.ObjectId == S1).ToList();
            Assert.Contains(changes, c => c.Operation == (int)ConfigurationProjectChangeOperation.Delete && c.ObjectName == "Portal");
        }

        [Fact]
        public void DeleteObject_RecordsADeleteIntoTheActiveProject()
        {
            SignIn(D1);
            var removed = Guid.NewGuid();
            // The observer registered as "ConfigurationProject" takes a delete directly. The id is
            // new, so no stored object is needed for the change to be recorded.
            Container.Get<ISolutionBuilderChangeObserver>("ConfigurationProject").DeleteObject(removed, "PDRContentStructureType", "Extranet");

            Assert.Contains(Projects.GetProject(P1).Changes, c => c.ObjectId == removed && c.Operation == (int)ConfigurationProjectChangeOperation.Delete);
        }

        [Fact]
        public void StopRecording_EndsTheRecording()
        {
            SignIn(D1);
            Service.StopRecording(P1);
            // After stopping, adding a structure records nothing, and P1 keeps only its two seeded
            // changes.
            AddStructure("Intranet");

            Assert.False(Projects.UserHasActiveProject(D1));
            Assert.Equal(2, Projects.GetProject(P1).Changes.Count);
        }

        [Fact]
        public void StopRecording_OfAnUnknownProjectIsAnError()
        {
            SignIn(D1);
            // An unknown project id throws PandoraException instead of being ignored.
            Assert.Throws<PandoraException>(() => Service.StopRecording(Guid.NewGuid()));
        }

        [Fact]
        public void SavingAProject_DropsARepeatedUpdateWithoutDetails()
        {
            SignIn(D1);
            var projects = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<ConfigurationProjectRecord>("PDRConfigurationProjectType");
            var project = projects.Get(P1);
            // The added fragment repeats an update of S1 (artifact type 3, operation 1) with no
            // descriptor. After saving, only the two seeded change ids remain.
            var repeated = project.Adapter.GetMultiFragment<ConfigurationProjectChangeFragment>().Add();
            (repeated.ArtifactType, repeated.Operation, repeated.SchemaName, repeated.ObjectId) = (3, 1, "PDRContentStructureType", S1);
            projects.Modify(project);

            Assert.Equal(new[] { S1Change, S2Change }, Projects.GetProject(P1).Changes.Select(c => c.Id).OrderBy(id => id).ToArray());
        }

        [Fact]
        public void SavingAProject_KeepsTheDetailsOfALaterUpdateWhenTheFirstListedUpdateIsDropped()
        {
            SignIn(D1);
            var projects = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<ConfigurationProjectRecord>("PDRConfigurationProjectType");
            var project = projects.Get(P1);
            var changes = project.Adapter.GetMultiFragment<ConfigurationProjectChangeFragment>();
            // the stored update of S1 (listed first) loses its details, so it repeats an earlier update of S1 listed after it
            changes[S1Change].Descriptor = null;
            // Two further updates of S1 are added: the earlier one without a descriptor, the later
            // one with a descriptor naming the Name property. After saving, exactly one change row
            // remains for S1, and its descriptor still contains "Name".
            foreach (var (date, descriptor) in new[] { (new DateTime(2023, 12, 31), null), (new DateTime(2024, 1, 3), "[{\"Type\":1,\"Id\":\"07000000-0000-4000-8a07-000000000001\",\"Data\":\"Name\",\"Operation\":1}]") })
            {
                var update = changes.Add();
                update.SetNewID(Guid.NewGuid());
                (update.ArtifactType, update.Operation, update.SchemaName, update.ObjectId, update.ObjectIds) = (3, 1, "PDRContentStructureType", S1, S1.ToString());
                (update.Date, update.MajorPackageVersion, update.MinorPackageVersion, update.Descriptor) = (date, 1, 2, descriptor);
            }
            projects.Modify(project);

            var stored = Db.ExecuteQuery("SELECT Descriptor FROM PDRConfigurationProjectClassChange WHERE ObjectId = @id", ("@id", S1)).Rows.Cast<DataRow>().Single();
            Assert.Contains("\"Name\"", (string)stored[0]);
        }

        [Fact]
        public void GeneratePackage_IsRefusedWithoutThePackagingLicence()
        {
            SignIn(D1);
            // The payload carries one external reference. Without the licence, GeneratePackage
            // returns null and sets the out file name to null.
            var payload = new ConfigurationProjectExportPackagePayload { ExternalReferences = new[] { new Valnonex.Pandora.Contracts.Export.ExternalReference() } };

            Assert.Null(Service.GeneratePackage(P1, payload, out string fileName));
            Assert.Null(fileName);
            // the conflict actions are stored only behind the licence check
            Assert.Empty(Projects.GetConflictActions(P1));
        }

        [Fact]
        public void GetConflicts_ReportsReferencesOfCreatedObjectsToObjectsOutsideTheProject()
        {
            SignIn(D1);
            var conflict = Service.GetConflicts(P1).Single();

            // The single conflict is the created object Id("c700", 0x11), which points through its
            // Owner attribute at U1, a user outside the project.
            Assert.Equal((Id("c700", 0x11), "Owner", U1), (conflict.ExportedObjectId, conflict.ConflictingAttribute, conflict.ExternalReferenceId));
        }

        [Fact]
        public void OrderChanges_NumbersTheChangesByBuildAndSavesTheNewOrder()
        {
            SignIn(D1);
            // The order returned puts S2's change (build 20) before S1's (build 40). The second
            // assertion shows that these new numbers are written back, because the stored builds,
            // sorted, equal the returned NewOrder values.
            var order = Service.OrderChanges(P1, false, true);

            Assert.Equal(new[] { S2Change, S1Change }, order.Select(o => o.ChangeId).ToArray());
            Assert.Equal(order.Select(o => o.NewOrder).ToArray(), Projects.GetProject(P1).Changes.OrderBy(c => c.SchemaScriptBuild).Select(c => c.SchemaScriptBuild).ToArray());
        }

        [Fact]
        public void SetChangesOrder_StoresTheGivenBuilds()
        {
            SignIn(D1);
            // S2Change is passed without a NewOrder, and its stored build stays 20, while S1Change
            // gets 5.
            Service.SetChangesOrder(P1, new[] { new ChangeOrderData { ChangeId = S1Change, NewOrder = 5 }, new ChangeOrderData { ChangeId = S2Change } });

            var changes = Projects.GetProject(P1).Changes;
            Assert.Equal(5, changes.Single(c => c.Id == S1Change).SchemaScriptBuild);
            Assert.Equal(20, changes.Single(c => c.Id == S2Change).SchemaScriptBuild);
        }

        [Fact]
        public void ValidateChanges_AcceptsAnUpdateOfAnExistingObjectWithDistinctProperties()
        {
            SignIn(D1);
            // A local helper builds one update of a structure for the given id and property JSON,
            // and validates it alone.
            ConfigurationProjectValidationResult Validate(Guid id, string data) => Service.ValidateChanges(new[]
                { new ConfigurationProjectChange { Type = 3, Operation = 1, SchemaName = "PDRContentStructureType", Id = id, Data = data } });
            const string name = "{\"Type\":1,\"Id\":\"07000000-0000-4000-8a07-000000000001\",\"Data\":\"Name\"}";

            // One property passes. The same property twice gives ObjectChangeDuplicated, an empty
            // list gives ObjectChangeDataEmpty, and an update of an id with no stored object gives
            // ObjectChangeUpdateOperationNotAllowed.
            Assert.True(Validate(S1, "[" + name + "]").IsValid);
            Assert.Equal("ObjectChangeDuplicated", Validate(S1, "[" + name + "," + name + "]").ErrorMessage);
            Assert.Equal("ObjectChangeDataEmpty", Validate(S1, "[]").ErrorMessage);
            Assert.Equal("ObjectChangeUpdateOperationNotAllowed", Validate(Guid.NewGuid(), "[" + name + "]").ErrorMessage);
        }

        [Fact]
        public void GetLayoutObjectProperties_NamesSameNamedAttributesByTheirClass()
        {
            SignIn(D1);
            // Names shared by two classes are qualified with class and attribute, while a unique
            // one such as Color keeps its plain name. An unknown type name throws
            // ArgumentException.
            var properties = Service.GetLayoutObjectProperties("PDRContentStructureType");

            var names = properties.Select(p => p.DisplayName).ToList();
            Assert.Contains("Color", names);
            Assert.Contains("Name (PDRContentStructureClassBase.Name)", names);
            Assert.Contains("Name (PDRContentStructureClassStyle.Name)", names);
            Assert.Throws<ArgumentException>(() => Service.GetLayoutObjectProperties("NoSuchType"));
        }

        [Fact]
        public void LayoutCollector_ReportsATemplateViewChangeAsAViewChangeOfItsLayout()
        {
            SignIn(D1);
            Guid view = Id("9a05", 1), dialog = Id("9a02", 1);
            var record = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<ContentWidgetTemplateViewRecord>("PDRContentWidgetTemplateViewType").Get(view);
            var collector = Container.Get<IUpdateChangeCollector>("Layout");
            // The seeded template view is passed as both old and new record, and the fragment and
            // relation change lists are empty. Collect therefore works only from this property
            // change.
            collector.AddChangeProperties("PDRContentWidgetTemplateViewType", ConfigurationProjectChangeOperation.Update, record, record, view);
            collector.AddFragmentChanges(new (Guid, System.Collections.Generic.List<string>, int, string, Guid?, int?, string)[0]);
            collector.AddRelationChanges(new (Guid, Guid, Guid, int, string)[0]);
            collector.Collect();

            var change = collector.GetChanges().Single();
            // The change is reported on the dialog that uses the template, not on the view, with
            // one View detail whose data is "Ticket".
            Assert.Equal(("PDRContentWidgetTypeDialog", dialog), (change.SchemaName, change.ObjectId.Value));
            var detail = (ConfigurationProjectChangeDetails)change.SubChange.Single();
            Assert.Equal((ConfigurationProjectChangeAffectedArtifactType.View, "Ticket"), (detail.AffectedArtifactType, detail.Data));

            // creating a template alone reports nothing: it has no layout until one uses it
            collector.AddChangeProperties("PDRContentWidgetTemplateType", ConfigurationProjectChangeOperation.Create, null, null, Id("9a04", 1));
            collector.Collect();
            Assert.Empty(collector.GetChanges());
        }

        [Fact]
        public void PackageLicenceManager_DeactivatesPackagesWhoseLicencesAreMissing()
        {
            // The licence manager type is found by its full name in the service assembly and
            // created through the container.
            Container.Activate(typeof(ConfigurationProjectService).Assembly.GetType("Valnonex.Pandora.BizLogic.ConfigurationProject.Licensing.ConfigurationPackageLicenseManager"));
            // Reads a package's licensing status, counting a null value as 0.
            int Status(int n) => Convert.ToInt32(Db.ExecuteQuery("SELECT COALESCE(LicensingStatus, 0) FROM PDRConfigurationPackageClassBase WHERE ID = @id", ("@id", Id("c703", n))).Rows[0][0]);
            // the manager checks the packages once the host has started (2 s after it is made)
            for (int i = 0; i < 50 && Status(1) != 2; i++) System.Threading.Thread.Sleep(100);

            // With polling of up to 50 × 100 ms, package 1 reaches status 2 while package 2 stays
            // at 0.
            Assert.Equal(2, Status(1));
            Assert.Equal(0, Status(2));
        }

        [Fact]
        public void ChangeSession_RecordsFragmentInsertsUpdatesAndDeletes()
        {
            SignIn(D1);
            Container.Get<ISolutionBuilderChangeSession>().StartSession();
            // The "Recorder" observer writes into the change session opened above for D1.
            var observer = Container.Get<ISolutionBuilderChangeObserver>("Recorder");
            Guid f1 = Guid.NewGuid(), f2 = Guid.NewGuid(), f3 = Guid.NewGuid();

            observer.AddFragment(S1, "PDRContentStructureType", f1, "PDRContentStructureClassBase");
            observer.UpdateFragment(S1, "PDRContentStructureType", f2, "PDRContentStructureClassBase", false, "Name");
            // A second update of f2 adds Title to the same fragment entry instead of creating a
            // new one, keeping the order Name, Title.
            observer.UpdateFragment(S1, "PDRContentStructureType", f2, "PDRContentStructureClassBase", false, "Name", "Title");
            observer.DeleteFragment(S1, "PDRContentStructureType", f3, "PDRContentStructureClassBase");

            var fragments = Sessions.GetUserSession(D1).Objects.Single(o => o.Id == S1).Fragments;
            Assert.Equal(new[] { f1, f2, f3 }, fragments.Select(f => f.Id).ToArray());
            Assert.Equal(new[] { SolutionBuilderChangeType.Insert, SolutionBuilderChangeType.Update, SolutionBuilderChangeType.Delete }, fragments.Select(f => f.ChangeType).ToArray());
            Assert.Equal(new[] { "Name", "Title" }, fragments[1].Attributes);
        }

        [Fact]
        public void ChangeSession_RecordsRolePermissionChangesWithTheRole()
        {
            SignIn(D1);
            Container.Get<ISolutionBuilderChangeSession>().StartSession();
            var role = Guid.NewGuid();

            // Every observer from the fabric receives the permission change. The session keeps it
            // both as a role permission entry and as an object under the SPSSecurityTypeRole
            // schema.
            Container.Get<ISolutionBuilderChangeObserverFabric>().ForEach(o => o.UpdateRolePermissions(role,
                new Valnonex.Pandora.Contracts.Security.UserRolePermissionsDiff { RoleObjectId = role, HasChanges = true }));

            var session = Sessions.GetUserSession(D1);
            Assert.Equal(role, session.RolePermissionChanges.Single().RoleObjectId);
            Assert.Equal("SPSSecurityTypeRole", session.Objects.Single(o => o.Id == role).SchemaName);
        }

        [Fact]
        public void ChangeSession_RecordsAddedAndChangedPickupRows()
        {
            SignIn(D1);
            Container.Get<ISolutionBuilderChangeSession>().StartSession();
            var original = new DataTable("PDRPriorityPickup");
            original.Columns.Add("Id", typeof(Guid));
            original.Columns.Add("Name", typeof(string));
            Guid kept = Guid.NewGuid(), added = Guid.NewGuid();
            original.Rows.Add(kept, "Low");
            original.AcceptChanges();
            var current = original.Copy();
            // On the copy, the kept row is edited and a new row is added, so the observer sees one
            // modified row and one added row.
            current.Rows[0]["Name"] = "Lowest";
            current.Rows.Add(added, "High");
            var pickup = new ObjectClassSchema { Id = Guid.NewGuid(), InternalName = "PDRPriorityPickup", DisplayName = "Priority" };

            Container.Get<ISolutionBuilderChangeObserver>("Recorder").UpdatePickupData(pickup, original, current);

            var recorded = Sessions.GetUserSession(D1).Objects;
            // Some recorded objects have no fragments, so a null list is replaced with an empty
            // array before the search.
            Assert.Contains(recorded.SelectMany(o => o.Fragments ?? new SolutionBuilderFragmentChange[0]), f => f.Id == added && f.ChangeType == SolutionBuilderChangeType.Insert);
            Assert.Contains(recorded.Single(o => o.Id == pickup.Id).Fragments, f => f.Id == kept && f.Attributes.Contains("Name"));
        }
    }
}
