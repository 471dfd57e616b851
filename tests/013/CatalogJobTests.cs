/*
 * Tests catalogue-side services. EmpirumSoftwareService is run against the stub server for listing
 * packages, group relations, unassignment, an unknown package and per-group package options. The
 * relation resolver lists a server group's software. The store software catalogue and the UEM
 * settings service are read and written, and settings convert UTC to server time. The EWC service
 * builds a device log link, and the Silverback tag service reads its stub's tags.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Services;
using Valnonex.UEMConsole.BizLogic.Services.EWC;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.BizLogic.Services.Silverback;
using Valnonex.UEMConsole.Common.Models;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class CatalogJobTests : Part013Fixture
    {
        /// <summary>
        /// Creates a server group directly on the stub and assigns the package named Editor to it,
        /// returning the group's server id.
        /// </summary>
        private string ServerGroupWithEditor()
        {
            AddServerDevicesAndPackages();
            string groupId = Server.Add("Group", "G", "P", new System.Collections.Generic.Dictionary<string, string>());
            new EmpirumSoftwareService(Container).InsertRelationToParent(new[] { "e5000000-0000-4000-8000-000000000001" }, groupId, ModelType.ASSIGNMENTGROUP);
            return groupId;
        }

        [Fact]
        public void EmpirumSoftware_GetAllGetAndGetByParent()
        {
            string groupId = ServerGroupWithEditor();
            var service = new EmpirumSoftwareService(Container);

            // The stub holds two packages after AddServerDevicesAndPackages.
            Assert.Equal(2, service.GetAll().Count());
            Assert.True(service.Get("e5000000-0000-4000-8000-000000000001").InstallReady);
            var inGroup = service.GetByParent(groupId, ModelType.EmpirumAssignmentGroup);
            Assert.Equal("Editor", inGroup.Value.Single().Name);
            // Only assignment-group parents are handled; a Client parent throws exactly Exception.
            Assert.Throws<Exception>(() => service.GetByParent(groupId, ModelType.Client));
        }

        [Fact]
        public void EmpirumSoftware_UnassignAndMissingPackage()
        {
            string groupId = ServerGroupWithEditor();
            var service = new EmpirumSoftwareService(Container);
            Assert.Equal(OperationResultStatus.Success, service.DeleteRelationFromParent(new[] { "e5000000-0000-4000-8000-000000000001" }, groupId, ModelType.ASSIGNMENTGROUP).OperationResultStatus);
            Assert.Empty(Server.Assignments[groupId]);
            // An unknown package id is reported through the result's message key instead of an
            // exception.
            Assert.Equal("MessageErrorRelationInsert", service.InsertRelationToParent(new[] { Guid.NewGuid().ToString() }, groupId, ModelType.ASSIGNMENTGROUP).Message);
        }

        [Fact]
        public void EmpirumSoftware_SetDistributionCommandThroughASession()
        {
            string groupId = ServerGroupWithEditor();
            var packages = new EmpirumSoftwareService(Container).GetAll().Where(p => p.Name == "Editor");
            // Collect and Uninstall combined, a revoke limit of 2, and postponing enabled.
            var options = new DistributionOptionsDomain { Scheduler = new Valnonex.UEMConsole.Domain.Models.Empirum.SchedulerDomain(), Commands = DistributionCommandDomain.Collect | DistributionCommandDomain.Uninstall, RevokeCount = 2, UserCanPostpone = UEMAssignmentGroupPostponeOptionDomain.Enabled };

            new EmpirumSoftwareService(Container).SetDistributionCommand(groupId, packages, options);

            // Package options are keyed by the group id and the package's server id, joined with
            // '|'.
            var saved = Server.PackageOptions[groupId + "|" + packages.Single().EmpirumObjectId.ToString()];
            // The combined Collect | Uninstall flags arrive on the server as 5.
            Assert.Equal(5, saved.Commands);
            Assert.True(saved.UserCanPostpone);
            Assert.Equal(2, saved.RevokeCount);
        }

        [Fact]
        public void RelationResolver_ListsTheSoftwareOfAServerGroup()
        {
            string groupId = ServerGroupWithEditor();
            // The query names the relation, the entity class of the parent and the server id of
            // the group.
            var items = new UEMRelationItemsResolver(Container).Resolve(new RelationQuery { RelationName = "EmpirumSoftware", EntityClassName = "EmpirumAssignmentGroup", ObjectId = groupId });
            Assert.Equal("Editor", ((UEMSoftwareDomain)items.Single()).Name);
        }

        [Fact]
        public void SoftwareCatalogue_ByGroupAndIds()
        {
            var service = new ServiceStoreSoftwareService(Container);
            // G1 has two software entries in the store and G2 has none.
            Assert.Equal(2, service.GetByGroupId(G1).Count());
            Assert.Empty(service.GetByGroupId(G2));
            Assert.Equal("Browser", service.Get(new[] { S2.ToString() }).Single().Name);
        }

        [Fact]
        public void Settings_UpdateWritesBothFragments()
        {
            // The settings service is built on the database provider rather than the container.
            var service = new ServiceStoreUEMSettingsService(Container.Get<IDbProvider>());
            var settings = service.Get();
            settings.IsMerged = false;
            settings.EmpirumSettings.Port = 18999;
            settings.EmpirumWebConsoleOptions.Location = null;
            service.Update(settings);

            var read = service.Get();
            Assert.False(read.IsMerged);
            Assert.Equal(18999, read.EmpirumSettings.Port);
            // A null Location is read back as an empty string.
            Assert.Equal("", read.EmpirumWebConsoleOptions.Location);
        }

        [Fact]
        public void Settings_UpdateWithoutAPasswordStyle()
        {
            var service = new ServiceStoreUEMSettingsService(Container.Get<IDbProvider>());
            var settings = service.Get();
            settings.EmpirumWebConsoleOptions.PasswordStyle = null;
            service.Update(settings);

            // Unlike Location, a null PasswordStyle stays null after the round trip.
            Assert.Null(service.Get().EmpirumWebConsoleOptions.PasswordStyle);
        }

        [Fact]
        public void Settings_ConvertsUtcToTheServerTime()
        {
            var summer = new DateTime(2026, 7, 1, 10, 0, 0, DateTimeKind.Utc);
            // One hour ahead of UTC, consistent with the seeded zone Etc/GMT-1, which in IANA
            // naming is UTC+1 with no daylight saving.
            Assert.Equal(new DateTime(2026, 7, 1, 11, 0, 0), ServiceStoreUEMSettingsProvider.ConvertDateTimeToEmpirumLocalDateTime(summer));
        }

        [Fact]
        public void Ewc_GetDeviceLogPathBuildsTheConsoleLink()
        {
            // The link carries the location, computer, domain, user and plain password, with the
            // backslash and the ampersand percent-encoded.
            Assert.Equal("https://ewc.corp.local/ewc/logSWDepot.jsp?location=HQ&computer=PC-001&domain=CORP&user=CORP%5Cviewer&passwordplain=p%26w",
                new EWCService(Container).GetDeviceLogPath(D1.ToString()));
            // An unknown device id gives null rather than a link.
            Assert.Null(new EWCService(Container).GetDeviceLogPath(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void SilverbackTags_GetAllReadsTheTagService()
        {
            // The stub server is shared through Current, so its tags are cleared first to make the
            // single added tag the only one read.
            Stubs.Servers.SilverbackServer.Current.Tags.Clear();
            Stubs.Servers.SilverbackServer.Current.Tags.Add(new System.Collections.Generic.Dictionary<string, string> { ["Id"] = "7", ["Name"] = "Kiosk" });
            Assert.Equal("Kiosk", new SilverbackTagService().GetAll().Single().Name);
        }
    }
}
