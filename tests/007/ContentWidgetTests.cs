/*
 * Runs the content-widget services, repositories, dialog, navigation, dashboard, access and
 * UI-generation services against the seeded widgets, with every service resolved from the
 * fixture's container. A single mutable User, registered as the profile in the constructor,
 * decides what each call sees: tests change IsAdmin, Roles, UserId, IsDevelopmentMode or
 * IsCustomizationMode before a call. Repositories read the stored dialog, preview and list, while
 * GetWidget, GetData, the dialog service, GetNavigation and CheckAccess return null, empty
 * results, a refusal or a keyed PandoraException for them. Tests that write, such as dashboards,
 * generated UI, template updates and extension text, read the result back through Db or a
 * repository.
 */
extern alias p007;
extern alias sr;
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Dashboard;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.Security.ObjectAccess;
using p007::Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Content widgets over the seed block "007 content widgets": tickets T1 (state 1) and T2 (state 2), dialogs D1
    /// (edit, visible when State = 1) and D2 (create), preview P1 and list L1, all of template TPL with view V1.
    /// </summary>
    public class ContentWidgetTests : Part007Fixture
    {
        /// <summary>
        /// Ids of the seeded dialogs, preview, list, template, view and ticket; every lookup below
        /// goes by them.
        /// </summary>
        private static readonly Guid D1 = Id("9a02", 1), D2 = Id("9a02", 2), P1 = Id("9a02", 3), L1 = Id("9a02", 4), Tpl = Id("9a04", 1), V1 = Id("9a05", 1);
        private static readonly Guid T1 = Id("9a06", 1);

        /// <summary>
        /// Shared by every call in a test; xUnit builds a new test class instance for each test, so
        /// a test's changes to this profile do not carry into other tests.
        /// </summary>
        private readonly User _user = new User { UserId = U1, IsAdmin = true };

        public ContentWidgetTests()
        {
            // Registered as an instance, so the services resolved afterwards get this same object
            // and see whatever fields the test changed before its call.
            Container.RegisterInstance<IPandoraUserProfile>(_user);
            // the global configuration the widget localization reads is registered by part 001 in the Host
            if (!Container.IsRegistered<IGlobalConfiguration>()) Container.RegisterSingletonType<IGlobalConfiguration, sr::Valnonex.ServiceRepository.BizLogic.Components.GlobalConfiguration>();
        }

        /// <summary>
        /// Resolved again on every access, after the constructor's registrations.
        /// </summary>
        private IContentWidgetCommonService Widgets => Container.Get<IContentWidgetCommonService>();

        private IContentWidgetDialogService Dialogs() => Container.Get<IContentWidgetDialogService>();

        /// <summary>
        /// Walks to the controls of the template's only view: Single throws on zero or several
        /// views, and the controls are the items of the first item of the layout's first item; the
        /// template update test counts these.
        /// </summary>
        private static LayoutItem[] Controls(ContentWidgetTemplateInfo template) => template.Views.Single().Template.Items[0].Items[0].Items;

        [Fact]
        public void GetWidget_StoredDialogIsRefusedByTheLicenceCheck()
        {
            // Read straight from the repository with true as the second argument, to show the
            // dialog is stored with entity CWTicketType while GetWidget below still returns null
            // for the same id.
            var stored = Container.Get<IContentWidgetRepository>().Get(D1, true);

            Assert.Equal("CWTicketType", Assert.IsType<ContentWidgetDialog>(stored).Entity);
            Assert.Null(Widgets.GetWidget(D1));
        }

        [Fact]
        public void GetDataAndGetDataSourceData_FindNoLicensedWidget()
        {
            // Data of dialog D1 for ticket T1 comes back null, and the data-source call fails with
            // a keyed exception; the Key is compared, not the message text.
            Assert.Null(Widgets.GetData(D1, T1, null, false, false, null));
            Assert.Equal("TemplateIdIsNotSpecified",
                Assert.Throws<PandoraException>(() => Widgets.GetDataSourceData(D1, "State = 2", "src.CWTicketClassBase", "Subject", out _, null, null)).Key);
        }

        [Fact]
        public void DataSourceRepository_FiltersByParameterSortsAndPages()
        {
            // The descriptor asks for one child column, Subject, under the root named src.
            var descriptor = new DataDescriptor("src") { Children = new[] { new DataDescriptor("Subject") } };
            // State >= @state with state = 1 matches T1 (state 1) and T2 (state 2), so total is 2;
            // the two trailing 1 arguments leave one row, whose Subject is T1's Printer broken.
            var data = Container.Get<IDataDefinitionSourceRepository>().LoadMinimalEntity("CWTicketClassBase", "State >= @state", descriptor, "Subject desc", out var total, 1, 1,
                new[] { new Valnonex.Pandora.Contracts.DataQuery.QueryFilterParameter { Name = "state", Value = 1 } });

            Assert.Equal(2, total);
            Assert.Equal("Printer broken", data.Data.Tables["CWTicketClassBase"].Rows.Cast<DataRow>().Single()["Subject"]);
        }

        [Fact]
        public void WidgetRepository_ReadsEachKindWithItsSettingsTemplateAndAudience()
        {
            // ToDictionary throws on a repeated id, so this also fails if a widget is read twice.
            var widgets = Container.Get<IContentWidgetRepository>().GetWidgets().ToDictionary(w => w.Id);

            var dialog = Assert.IsType<ContentWidgetDialog>(widgets[D1]);
            // Checks the Edit purpose and the visibility condition State = 1 in one tuple
            // comparison.
            Assert.Equal(((int)ContentWidgetDialogPurpose.Edit, "State = 1"), (dialog.Purpose, dialog.VisibilityCondition));
            Assert.True(dialog.Audience.Unrestricted);
            // The pattern yields Guid.Empty when the template is not a ContentWidgetTemplateInfo,
            // so a wrong template type fails the assertion instead of throwing.
            Assert.Equal(V1, dialog.Template is ContentWidgetTemplateInfo template ? template.Views.Single().Id : Guid.Empty);
            Assert.IsType<ContentWidgetObjectDetails>(widgets[P1]);
            Assert.Equal("CWTicketType", Assert.IsType<ContentWidgetList>(widgets[L1]).Entities.Single().Name);
        }

        [Fact]
        public void CheckWidgetForApplication_NeedsReadPermissionAndAnAllowedPurpose()
        {
            // Without admin rights and with no roles, the check fails on read permission.
            _user.IsAdmin = false;
            Assert.Equal("NoDialogDataAccessRead", Assert.Throws<PandoraException>(() => Widgets.CheckWidgetForApplication("CWTicketType", "sd", null)).Key);

            // With this seeded role the same check passes, and success is reported as the empty
            // string.
            _user.Roles = new[] { Id("8f21", 1).ToString() };
            Assert.Equal(string.Empty, Widgets.CheckWidgetForApplication("CWTicketType", "sd", null));
            // without create dialogs (type 2) only D1 is left, which edits, and agents may not edit
            Assert.Equal("DialogShouldBePurpose", Assert.Throws<PandoraException>(() => Widgets.CheckWidgetForApplication("CWTicketType", "sd", 2)).Key);
        }

        [Fact]
        public void CheckWidgetForApplication_DialogWithoutApplicationsServesEveryApplication()
        {
            // The same role gives success for both the sd and the portal application keys.
            _user.Roles = new[] { Id("8f21", 1).ToString() };
            Assert.Equal(string.Empty, Widgets.CheckWidgetForApplication("CWTicketType", "sd", null));
            Assert.Equal(string.Empty, Widgets.CheckWidgetForApplication("CWTicketType", "portal", null));
        }

        /// <summary>
        /// An id with no seeded widget gives null rather than an exception.
        /// </summary>
        [Fact]
        public void GetMobileWidget_OfAMissingWidgetIsNull() => Assert.Null(Widgets.GetMobileWidget(Id("9a02", 0xee)));

        [Fact]
        public void WidgetInstances_KeepEachUsersEditFlag()
        {
            // The same navigation id is read once as U2 and once as U1 by switching UserId between
            // calls; only U2's instance is editable.
            var instances = Container.Get<IWidgetInstanceService>();
            _user.UserId = U2;
            var owners = instances.GetByNavigationId(Id("9a0d", 1), true);
            _user.UserId = U1;
            var others = instances.GetByNavigationId(Id("9a0d", 1), true);

            Assert.Equal((true, false), (owners.Single().IsEditable, others.Single().IsEditable));
        }

        [Fact]
        public void GetDataInfo_DescribesTheClassesAndAttributesTheViewsName()
        {
            // The descriptor has one child class, CWTicketClassBase; its attribute names are
            // sorted because their order is not asserted.
            var descriptor = Container.Get<IContentWidgetTemplateService>().GetDataInfo(Tpl, "CWTicketType", null);

            var ticket = Assert.Single(descriptor.Children);
            Assert.Equal("CWTicketClassBase", ticket.Name);
            Assert.Equal(new[] { "State", "Subject" }, ticket.Children.Select(c => c.Name).OrderBy(n => n));
        }

        [Fact]
        public void DialogData_IsRefusedWithTheDialog()
        {
            var dialogs = Dialogs();

            // Both the create dialog D2 and the edit dialog D1 answer DialogIsNotFound; the Db
            // read afterwards shows T1's Subject is still Printer broken.
            Assert.Equal("DialogIsNotFound", Assert.Throws<PandoraException>(() => dialogs.GetNewData(D2, null, null)).Key);
            Assert.Equal("DialogIsNotFound", Assert.Throws<PandoraException>(() => dialogs.UpdateData(D1, "{\"ID\":\"" + T1 + "\"}", null)).Key);
            Assert.Equal("Printer broken", Db.GetValue("CWTicketType", T1, "CWTicketClassBase.Subject"));
        }

        [Fact]
        public void GetChanges_ListsTheChangedValues()
        {
            // Old and new data differ only in Subject, with State 1 on both sides, so exactly one
            // change is expected.
            var changes = Dialogs().GetChanges("CWTicketType", new MergeInfo
            {
                OldData = "{\"CWTicketClassBase\":{\"ID\":\"" + T1 + "\",\"Subject\":\"Printer broken\",\"State\":1}}",
                NewData = "{\"CWTicketClassBase\":{\"ID\":\"" + T1 + "\",\"Subject\":\"Printer jammed\",\"State\":1}}",
            });

            var change = Assert.Single(changes);
            // The cast to object makes the expected tuple's element types match Column and
            // NewValue.
            Assert.Equal(("Subject", (object)"Printer jammed"), (change.Column, change.NewValue));
        }

        [Fact]
        public void GetNavigation_BuildsTheTreeUpToTheLicenceCheck()
        {
            var navigation = Container.Get<INavigationService>();

            // The raw navigation holds the seeded item, yet the built tree for the same user is
            // empty.
            Assert.Contains(navigation.GetRawNavigation(), i => i.Id == Id("8f01", 1));
            Assert.Empty(navigation.GetNavigation(null, true));
        }

        [Fact]
        public void DashboardCreate_PlacesTheBoardAfterTheLastItemUnderItsParent()
        {
            var dashboards = Container.Get<IDashboardService>();
            // Two boards are created under the same parent; the second one's Position, read back
            // from Db, must be 2.
            dashboards.Create(new DashboardCreateRequest { Title = "Board 1", ParentId = Id("8f01", 1) });
            dashboards.Create(new DashboardCreateRequest { Title = "Board 2", ParentId = Id("8f01", 1) });

            Assert.Equal(2, Convert.ToInt32(Db.GetData("PDRNavigationItemClassBase", "Position", "Title = 'Board 2'").Rows[0][0]));
        }

        [Fact]
        public void CheckAccess_OfATicketWithoutLicensedPreviewIsRefused()
        {
            // As a non-admin, the access check of T1 returns a single result without access.
            _user.IsAdmin = false;
            var result = Container.Get<IObjectAccessProvider>().CheckAccess(U1, new[] { new CheckAccessObject { CiName = "CWTicketType", ObjectId = T1 } });

            Assert.False(Assert.Single(result).HasAccess);
        }

        [Fact]
        public void EntityFragments_CarryTheTypeOfTheirObject()
        {
            // Fragments of D1 and L1 are requested by object id; their type names are sorted
            // because the order is not asserted.
            var fragments = Container.Get<IEntityDataRepository>().GetEntityFragments(new EntityFragmentRequest { EntityClass = "PDRContentWidgetClassBase", UseObjectId = true, Ids = new[] { D1, L1 } });

            Assert.Equal(new[] { "PDRContentWidgetTypeDialog", "PDRContentWidgetTypeList" }, fragments.Fragments.Select(f => f.EntityType).OrderBy(t => t));
        }

        [Fact]
        public void GenerateUi_CreatesTheListPreviewDialogAndNavigationItemOfAQuery()
        {
            // Development mode is switched on before generating; the request asks for a preview, a
            // dialog and a navigation item, but no layout template.
            _user.IsDevelopmentMode = true;
            var created = Container.Get<IUiManager>().GenerateUi(new GenerateUiInfo
            {
                Name = "Printers", DataEntityType = "ci", ConfigurationItem = "CWTicketType", DataQueryId = Id("9a0a", 1), CreatePreview = true, CreateDialog = true,
                NotGenerateLayoutTemplate = true, DisplayInNavigationTree = true, ApplicationId = Id("1a00", 1), Audience = new AudienceInfo { Unrestricted = true },
            });

            // Four objects come back, compared by display name after sorting both sides.
            Assert.Equal(new[] { "Dialog", "Navigation Item", "Dataset View", "Preview" }.OrderBy(n => n), created.Select(o => o.DisplayName).OrderBy(n => n));
            // The generated list takes the request Name plus " Dataset View" and keeps the data
            // query id.
            var list = Assert.IsType<ContentWidgetList>(Container.Get<IContentWidgetRepository>().Get(created.Single(o => o.DisplayName == "Dataset View").Id, false));
            Assert.Equal(("Printers Dataset View", Id("9a0a", 1)), (list.Name, list.DataQueryId));
            Assert.NotEqual(Guid.Empty, list.Template.Id);
            var navigation = created.Single(o => o.DisplayName == "Navigation Item").ObjectId;
            // The navigation item's Widget attribute points at the generated list.
            Assert.Equal(list.Id, Db.GetValue("PDRNavigationItemType", navigation, "PDRNavigationItemClassBase.Widget"));
            // The navigation item gets the unrestricted audience given in the request.
            Assert.True(Container.Get<IAudienceRepository>().GetAudience(new[] { navigation })[navigation].Unrestricted);
        }

        [Fact]
        public void UpdateDataDefinition_KeepsTheStoredExtensionText()
        {
            var repository = Container.Get<IContentWidgetTemplateRepository>();
            // The extension text is written straight through the repository; the name holds an
            // apostrophe, so the check also covers a quote character being stored and read back.
            repository.UpdateDataModelExtensions(Tpl, "{\"Sources\":[{\"Name\":\"O'Brien\",\"Path\":\"src\"}]}");

            // Updating the data definition with an empty object must leave that extension text in
            // place.
            Container.Get<IContentWidgetTemplateService>().UpdateDataDefinition(Tpl, "{}");

            Assert.Contains("\"O'Brien\"", repository.GetDataModelExtensions(Tpl));
        }

        [Fact]
        public void TemplateUpdate_InCustomizationModeKeepsTheChangeForItsAuthor()
        {
            // Customization mode is switched on before the update.
            _user.IsCustomizationMode = true;
            var templates = Container.Get<IContentWidgetTemplateService>();
            // the client edits its own copy of the template
            var template = templates.GetContentWidgetTemplate(Tpl).ToJson().FromJson<ContentWidgetTemplateInfo>();
            // Keeps only the first two controls of the copy's first column.
            var column = template.Views.Single().Template.Items[0].Items[0];
            column.Items = column.Items.Take(2).ToArray();

            // The updated template has 2 controls, and one unpublished custom view row owned by U1
            // is stored.
            Assert.Equal(2, Controls(templates.Update(template)).Length);
            Assert.Equal(1, Db.GetRecordCount("PDRContentWidgetTemplateViewCustomClass", $"Owner = '{U1}' AND Published = 0"));
            // As U2 the template still shows the seeded 3 controls, so the change stays with U1.
            _user.UserId = U2;
            Assert.Equal(3, Controls(templates.GetContentWidgetTemplate(Tpl)).Length);
        }

        [Fact]
        public void Copy_OfAnUnknownWidgetReportsTheFailure()
        {
            // Copying an id with no seeded widget throws with the Key WidgetNotFound.
            Assert.Equal("WidgetNotFound", Assert.Throws<PandoraException>(() => Widgets.Copy(Id("9a02", 0xee), "Copy", "PDRContentWidgetTypeDialog", false, false, 0)).Key);
        }
    }
}
