/*
 * Tests what happens when navigation items are saved through the generic record repository. The
 * constructor registers the services the navigation behaviour resolves and binds that behaviour to
 * PDRNavigationItemType. It also adds a global HTML sanitizing behaviour and registers the record
 * type, so every Add below passes through both behaviours. The tests check name derivation from
 * titles, name uniqueness, that titles are kept, that blank titles are refused, and HTML cleanup.
 */
extern alias p007;
using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic;
using p007::Valnonex.Pandora.BizLogic;
using p007::Valnonex.Pandora.BizLogic.Audience;
using p007::Valnonex.Pandora.BizLogic.DataQuery;
using p007::Valnonex.Pandora.BizLogic.Licensing;
using p007::Valnonex.Pandora.BizLogic.Workspace;
using Valnonex.Pandora.Contracts.Audience;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.Workspace;
using p007::Valnonex.Pandora.Persistence;
using p007::Valnonex.Pandora.BizLogic.Behaviors;
using p007::Valnonex.Pandora.BizLogic.ChangeSession;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using p007::Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class BehaviorTests : Part007Fixture
    {
        private static readonly Guid App = Id("8f60", 1);

        public BehaviorTests()
        {
            // the services the navigation item behaviour uses, registered as the module's registrator
            // and configuration do (the fragment service is not used on this path)
            Container.RegisterInstance<IPandoraUserProfile>(new User { UserId = U1, IsDevelopmentMode = true });
            // Singleton registrations mean that every service resolved during one test shares one
            // instance over the fixture's database.
            Container.RegisterSingletonType<ISolutionBuilderChangeObserverFabric, SolutionBuilderChangeObserverFabric>();
            Container.RegisterSingletonType<IAudienceRepository, AudienceRepository>();
            Container.RegisterSingletonType<IAudienceDimensionsRepository, AudienceDimensionsRepository>();
            Container.RegisterSingletonType<IEntityDataRepository, EntityDataRepository>();
            Container.RegisterSingletonType<IWidgetInstanceRepository, WidgetInstanceRepository>();
            Container.RegisterSingletonType<INavigationRepository, NavigationRepository>();
            Container.RegisterSingletonType<IDataLocalizationRepository, DataLocalizationRepository>();
            Container.RegisterSingletonType<IDataQueryFilterRepository, DataQueryFilterRepository>();
            Container.RegisterSingletonType<IWorkspaceRepository, WorkspaceRepository>();
            Container.RegisterSingletonType<IAudienceDimensions, AudienceDimensions>();
            Container.RegisterSingletonType<IAudienceManager, AudienceManager>();
            Container.RegisterSingletonType<IDataQueryFilterService, DataQueryFilterService>();
            Container.RegisterSingletonType<ILicenseCheck, LicenseCheck>();
            Container.RegisterSingletonType<IWorkspaceService, WorkspaceService>();
            // The fragment service resolves to null, so anything that asks for it gets no
            // instance.
            Container.RegisterSingletonType<IFragmentService>(_ => null);
            Container.RegisterSingletonType<INavigationService, NavigationService>();
            var behaviors = Container.Get<IEntityBehaviorProvider>();
            // The navigation behaviour receives the container itself and applies only to the named
            // type. The sanitizer is registered globally, for saves of any type.
            behaviors.Register(new NavigationEntityBehavior(Container), "PDRNavigationItemType");
            behaviors.RegisterGlobal(new GenericHtmlSanitizeBehavior());
            Container.Get<IGenericRecordRepositoryProvider>().RegisterRecordType<NavigationItemRecord>("PDRNavigationItemType");
        }

        /// <summary>
        /// Fills in a new record with the title, implementation type "D" and the App application,
        /// and can also set Description through the adapter. After adding it, the record is read
        /// back by id, so callers see what the behaviours stored rather than what was passed in.
        /// </summary>
        private NavigationItemRecord Add(string title, string description = null)
        {
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<NavigationItemRecord>("PDRNavigationItemType");
            var record = repository.GetNewRecord();
            record.NavigationItemFragment.Title = title;
            record.NavigationItemFragment.ImplementationType = "D";
            record.NavigationItemFragment.Application = App;
            if (description != null) record.NavigationItemFragment.Adapter.SetValue("Description", description);
            repository.Add(record);
            return repository.Get(record.Id);
        }

        [Fact]
        public void AddingANavigationItem_DerivesAUniqueNameFromTheTitle()
        {
            // "Open items!" becomes "Open_items": the space turns into an underscore and the
            // exclamation mark is dropped. The second title derives the same name, which is
            // already taken, so it receives the suffix 1.
            Assert.Equal("Open_items", Add("Open items!").NavigationItemFragment.Name);
            Assert.Equal("Open_items1", Add("Open items").NavigationItemFragment.Name);
        }

        [Fact]
        public void AddingANavigationItem_StoresTheTitleAsGiven()
        {
            // The apostrophe survives, so name derivation leaves the title itself untouched.
            Assert.Equal("Bob's items", Add("Bob's items").NavigationItemFragment.Title);
        }

        [Fact]
        public void AddingANavigationItem_WithoutTitleIsRefused()
        {
            // A title of only whitespace counts as missing, and the save throws.
            Assert.Throws<Valnonex.Common.PandoraException>(() => Add(" "));
        }

        [Fact]
        public void Saving_SanitizesAttributesMarkedAsHtml()
        {
            var saved = Add("Help", "<p>Read <b>this</b></p><script>alert(1)</script>");

            // The paragraph and bold markup are kept, while the script element and its content are
            // removed entirely.
            Assert.Equal("<p>Read <b>this</b></p>", saved.NavigationItemFragment.Adapter.GetValue<string>("Description"));
        }
    }
}
