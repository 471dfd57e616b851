/*
 * Checks the software data service against the seeded catalogue. Set* operations must show up in
 * GetSoftwareInfo. A LIS update must register a scan command for the configured connector and
 * start its background operation. The file also covers removal of premium LIS data, packing of
 * unclassified fingerprints into a file, and reading of an encoded last-update result. Some tests
 * build the service directly with a null argument, others resolve it from the container, and
 * results are read back from the service, the command broker or straight from SQL tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Valnonex.Inventory.Contracts;
using Valnonex.Inventory.Contracts.Commands;
using Stubs.Data;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.DataProcessing.Core;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    /// <summary>The catalogue data of the software data service, and software data and Set* operations.</summary>
    public class SoftwareDataJobTests : Part005Fixture
    {
        /// <summary>
        /// These ids match rows in the tests/005 seed data.
        /// </summary>
        private static readonly Guid S1 = new Guid("05000000-0000-4000-8f00-000000000041");
        private static readonly Guid OU2 = new Guid("05000000-0000-4000-8f00-000000000002");
        private static readonly Guid LicenseModel = new Guid("05000000-0000-4000-8f00-000000000051");
        private static readonly Guid C1 = new Guid("05000000-0000-4000-8f00-000000000021");
        private static readonly Guid A1 = new Guid("05000000-0000-4000-8f00-000000000023");

        [Fact]
        public void SetOperationsChangeTheSoftwareItsInfoShows()
        {
            var service = new SoftwareDataService(null);

            service.SetReportingMode(new[] { S1 }, false, true);
            service.SetLicenseModel(new[] { S1 }, LicenseModel, true);

            // After both Set calls, reporting and LIS auto sync read as off and the new license
            // model is shown. The OU and the tenant flag come from the seed.
            var info = service.GetSoftwareInfo(new[] { S1 });
            Assert.False(info.ReportingEnabled);
            Assert.False(info.LisAutoSyncEnabled);
            Assert.Equal(LicenseModel, info.LicenseModel);
            Assert.Equal(OU2, info.OU);
            Assert.True(info.IsTenant);
            // The license model change records a ResetDemands step for the single software item.
            Assert.Contains("SoftwareManager.ResetDemands(1,False)", Steps);
        }

        [Fact]
        public void LisUpdateRegistersTheScanForTheConfiguredConnectorWithoutClassifiedDataAndStartsItsOperation()
        {
            var service = (SoftwareDataService)Container.Get<ISoftwareDataService>();

            service.RunLisUpdate(new RunLisUpdateParameters { SendFingerprints = true });

            // Last picks the most recent command registered for C1, in case earlier ones for the
            // same configuration exist.
            var registered = MessageCommandBroker.Registered.Last(c => c.ConfigurationId == C1);
            Assert.Equal(A1, registered.AgentId);
            var settings = (LisUpdateSettings)((ScanDeviceInventoryRequest)registered.Command).Settings;
            Assert.True(settings.SendFingerprints);
            // the co-authoring certificate is refused
            Assert.False(settings.SendClassifiedData);
            // ServerHost comes from the LIS.ServerHostUrl value that the fixture configures.
            Assert.Equal("http://127.0.0.1:18415/", settings.ServerHost);
            // The connector configuration row stores the id of the operation started for the
            // update, and that operation is still running after RunLisUpdate returns.
            object operation = SqlDb.Scalar("SELECT OperationId FROM SPSLisUpdateConnectorConfigurationClassBase WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", C1 } });
            Assert.False(Container.Get<IBackgroundProcessManager>().GetProcess((Guid)operation).IsFinished);
        }

        [Fact]
        public void PremiumDataRemovalDeclassifiesItsFingerprintsAndKeepsTheStandardCatalogue()
        {
            var service = (SoftwareDataService)Container.Get<ISoftwareDataService>();
            LisDataStatistics before = service.GatherLISDataStatistics();

            service.DeleteLISPremiumData();

            LisDataStatistics after = service.GatherLISDataStatistics();
            // Before removal there are 2 fingerprint templates, 1 classification and 2 catalogue
            // item templates. Removal takes away one of each kind of template and the only
            // classification, leaving 1, 0 and 1.
            Assert.Equal(new[] { 2, 1, 2 }, new[] { before.FingerprintTemplatesCount, before.FingerprintClassficationCount, before.CatalogItemTemplatesCount });
            Assert.Equal(new[] { 1, 0, 1 }, new[] { after.FingerprintTemplatesCount, after.FingerprintClassficationCount, after.CatalogItemTemplatesCount });
            Assert.True(before.PremiumDataInstalled);
            Assert.False(after.PremiumDataInstalled);
            // The first row of the state-to-application join is read as the declassified
            // fingerprint, whose ClassifiedUsing is now NULL.
            DataRow f3 = SqlDb.Query("SELECT s.State, s.Reason, a.ClassifiedUsing FROM SPSApplicationClassState s JOIN SPSApplicationClassBase a ON a.[Expression-ObjectID] = s.[Expression-ObjectID]", null).Rows[0];
            Assert.Equal(new object[] { 130, 306, DBNull.Value }, f3.ItemArray);
            // One match entry type row remains after the removal.
            Assert.Equal(1L, SqlDb.Scalar("SELECT COUNT(*) FROM LISApplicationMatchEntryType", null));
        }

        [Fact]
        public void UnclassifiedFingerprintsArePackedForTheCatalogue()
        {
            FileInfo file = new SoftwareDataService(null).PrepareUnclassifiedLisData();

            string[] lines = File.ReadAllLines(file.FullName);
            // The first line is skipped as a header. The second ';'-separated field of each
            // remaining line holds the fingerprint name, and sorting makes the order in the file
            // irrelevant.
            Assert.Equal(new[] { "F1", "F2" }, lines.Skip(1).Select(l => l.Split(';')[1]).OrderBy(n => n));
        }

        [Fact]
        public void LastUpdateResultWithErrorsReadsAsFailure()
        {
            // Builds a result with a single error, serializes it with DataContractSerializer and
            // URL-encodes the XML, which is the form that ParseLISLastResultDetails reads.
            var result = new LisUpdateResult { Settings = new LisUpdateSettings(), Errors = new System.Collections.Generic.List<LisUpdateError> { new LisUpdateError { Message = "Server not reachable" } } };
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
                new DataContractSerializer(typeof(LisUpdateResult)).WriteObject(writer, result);

            string details = new SoftwareDataService(null).ParseLISLastResultDetails(System.Net.WebUtility.UrlEncode(xml.ToString()));

            // the resource stand-in gives the key "UpdateFailed" (no placeholder for the error list)
            Assert.Equal("UpdateFailed" + Environment.NewLine, details);
        }
    }
}
