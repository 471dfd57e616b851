/*
 * Tests the authoring side of the workflow repository through the services resolved from the
 * fixture's container: editing a working copy and its localized strings, check-out and revert,
 * registration, adding a record, and the binary component service. xUnit builds a new fixture
 * instance for each test, so each test starts the platform again in its own temporary folder.
 * Calls that load or parse workflow XAML cannot finish without WF4, so those tests assert where
 * the call stopped and then check that nothing was left behind.
 */
extern alias sr;
using System;
using System.Linq;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Xunit;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;
using IBinaryComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IBinaryComponentService;
using XamlComponentVersionLocalizedResourceSet = sr::Valnonex.ServiceRepository.Contracts.DataContracts.XamlComponentVersionLocalizedResourceSet;
using StringResource = sr::Valnonex.ServiceRepository.Contracts.DataContracts.StringResource;

namespace Valnonex.Tests.Part001
{
    public class AuthorTests : Part001Fixture
    {
        /// <summary>
        /// Looks the service up in the container on every use rather than keeping a reference.
        /// </summary>
        private IXamlComponentService Service => Get<IXamlComponentService>();

        // a new workflow starts as the user's working copy; changes are saved to it and undone;
        // checking it in parses its dependencies through WF4
        [Fact]
        public void Create_SaveChanges_CheckIn_UndoChanges_work_on_the_working_copy()
        {
            // The Assert.Single on the next line holds only if the seed leaves no other pending
            // change, so a seeded working copy would break this test.
            Guid id = Service.Create(new CreateXamlComponentInfo { Name = "Sample.New", Title = "New", Type = ComponentType.XamlActivity, CategoryId = K1 });
            Assert.Equal("New", Assert.Single(Service.GetPendingChanges()).Title);

            // Name and Type are repeated unchanged, so Title is the only field that differs when
            // read back.
            Service.SaveChanges(new UpdateXamlComponentInfo { Id = id, Name = "Sample.New", Title = "Changed", Type = ComponentType.XamlActivity });
            Assert.Equal("Changed", Service.GetComponentPendingChanges(id).Title);
            // CheckIn must fail at WF4 without dropping the working copy, or UndoChanges below
            // would have nothing to undo.
            AssertStoppedAtWf4(Record.Exception(() => Service.CheckIn(id)));

            // After the undo, the per-id lookup throws ComponentNotFoundException rather than
            // returning null.
            Service.UndoChanges(id, false);
            Assert.Empty(Service.GetPendingChanges());
            Assert.Throws<ComponentNotFoundException>(() => Service.GetComponentPendingChanges(id));
        }

        [Fact]
        public void Create_of_a_binary_component_is_refused()
        {
            // A binary type is refused without an exception: Create returns Guid.Empty and leaves
            // no working copy.
            Assert.Equal(Guid.Empty, Service.Create(new CreateXamlComponentInfo { Name = "Sample.Bin", Type = ComponentType.Binary }));
            Assert.Empty(Service.GetPendingChanges());
        }

        [Fact]
        public void SaveChanges_and_CheckIn_need_a_working_copy()
        {
            // Assert.Throws matches the exact type, so this passes only while CheckIn throws a
            // plain Exception and not a subtype.
            Assert.Throws<Exception>(() => Service.CheckIn(W2));
            Assert.Throws<ComponentException>(() => Service.SaveChanges(new UpdateXamlComponentInfo { Id = W1, Name = "Sample.Approval" }));
        }

        // localized strings of the working copy, per key
        [Fact]
        public void Pending_localized_strings_are_kept_per_key()
        {
            Guid id = Service.Create(new CreateXamlComponentInfo { Name = "Sample.Texts", Title = "Texts", Type = ComponentType.XamlActivity });
            // The set covers cultures 9 and 7; the Single below needs exactly one localization for
            // culture 7 in the added string, and only that one gets a value.
            var texts = new XamlComponentVersionLocalizedResourceSet(new[] { 9, 7 });
            var greeting = texts.VersionLocalizedStrings.Add(new StringResource { Key = "Greeting" }, null);
            greeting.ResourceLocalizations.Single(l => l.Culture == 7).Localization.Value = "Hallo";
            Service.UpdatePendingChangesLocalizedString(id, "Greeting", texts);

            var stored = Service.GetPendingChangesLocalizedString(id, "Greeting");
            // The value comes back on culture 7, so each localization keeps its culture through
            // the round trip.
            Assert.Equal("Hallo", stored.VersionLocalizedStrings.Single().ResourceLocalizations.Single(l => l.Culture == 7).Localization.Value);
            Assert.Equal("Greeting", Assert.Single(Service.GetPendingChangesLocalizedStrings(id).VersionLocalizedStrings).Entity.Key);
        }

        // checking out and reverting copy the stored XAML into a working copy, which loads it through WF4
        [Fact]
        public void CheckOut_and_RevertToVersion_load_the_workflow_through_WF4()
        {
            // Both calls fail while loading through WF4, and the empty pending list shows neither
            // left a working copy behind.
            AssertStoppedAtWf4(Record.Exception(() => Service.CheckOut(W1)));
            AssertStoppedAtWf4(Record.Exception(() => Service.RevertToVersion(W1, W1V10)));
            Assert.Empty(Service.GetPendingChanges());
        }

        // registering a workflow checks the name is free, then parses the XAML's dependencies,
        // which needs WF4 (the parser's type cannot be loaded here)
        [Fact]
        public void Register_checks_the_name_then_parses_the_workflow_through_WF4()
        {
            // The XAML is W1's released 1.0 content and the name is held by no component, so the
            // name check passes and the failure comes from parsing.
            var info = new RegisterXamlComponentInfo { Name = "Sample.Registered", Title = "Registered", Type = ComponentType.XamlActivity, Xaml = Service.GetVersionContent(W1V10) };
            var ex = Assert.Throws<ComponentException>(() => Service.Register(new[] { info }));
            // Matching the parser's type name in the message tells this failure apart from a
            // refused name.
            Assert.Contains("XamlDependenciesParser", ex.Message);
            // A failed parse leaves no component under the name.
            Assert.False(Service.GetComponents(new ComponentSearchCreteria { Name = "Sample.Registered" }).Any());
        }

        // registering adds the new record built in the factory's callback, with its first version as the current one
        [Fact]
        public void Adding_a_workflow_record_runs_its_callback_and_keeps_the_first_version_current()
        {
            Guid versionId = Guid.Empty;
            // versionId is set inside the callback, so the check below passes only if the factory
            // runs the callback before returning the record.
            var record = Get<IObjectRecordFactory>().CreateRecord<XamlComponentRecord>(c => { c.Name = "Sample.Added"; c.IntegrationContext = 2; versionId = c.CreateVersion().Id; });
            // Add takes the record by ref, so the variable may be replaced before record.Id is
            // read.
            Get<IXamlComponentRepository>().Add(ref record);
            // The stored id is compared as text, so its stored form must match the default
            // Guid.ToString format.
            Assert.Equal(versionId.ToString(), Value("SELECT CurrentVersion FROM PLSLXamlComponentClassBase WHERE [Expression-ObjectID] = @id", record.Id).ToString());
        }

        // activities are listed with their assembly; an activity needs a registered assembly, its
        // properties the assembly's file
        [Fact]
        public void Binary_components_are_listed_and_need_a_registered_assembly()
        {
            var binary = Get<IBinaryComponentService>();
            var b1 = binary.GetComponent(B1);
            Assert.Equal("Sample.Activities.dll", b1.Assembly.Name);
            // W1 is a workflow, so the lookup by ids drops it and returns only B1.
            Assert.Equal(new[] { B1 }, binary.GetComponentsByIds(new[] { B1, W1 }).Select(c => c.Id));
            Assert.Equal(A1, Assert.Single(binary.GetAssemblies()).Id);
            Assert.Throws<RepositoryAssemblyOperationException>(() => binary.GetComponentProperties(Id("8b04", 0x21)));
            // ImplementationAssemblyId is a fresh Guid that no registered assembly has, so
            // registration throws; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => binary.Register(new[] { new RegisterBinaryComponentInfo { Name = "Sample.Other", Title = "Other", Type = ComponentType.Binary, ImplementationAssemblyId = Guid.NewGuid(), ImplementationType = "X.Y, X" } }));
            // An empty array also throws instead of registering nothing.
            Assert.ThrowsAny<Exception>(() => binary.Register(new RegisterBinaryComponentInfo[0]));
        }
    }
}
