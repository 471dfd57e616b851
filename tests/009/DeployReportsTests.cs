/*
 * Runs DeployReports against the stub report server that Part009Fixture starts, each test under
 * its own random root. CheckPrerequisits comes first: it creates the root, copies the default logo
 * and refuses when an operation is missing. DeployFolder and DeployFile then upload RDL files
 * written by Rdl, creating server folders on the way. Results are read back through Type and the
 * fixture's ReportServerManagement.
 */
using System;
using System.IO;
using System.Linq;
using talnerex.SPS.Utility.Progress;
using Valnonex.ReportingServices.Services;
using Valnonex.ReportingServices.Services.ReportServer2010;
using Xunit;

namespace Valnonex.Tests.Part009
{
    public class DeployReportsTests : Part009Fixture
    {
        [Fact]
        public void CheckPrerequisits_CreatesRootAndCopiesDefaultLogo()
        {
            string images = Path.Combine(BasePath, "WM", "Images");
            Directory.CreateDirectory(Path.Combine(images, "Logos"));
            // The source logo has to sit under WM/Images/Logos below the base path given to the
            // platform.
            File.WriteAllText(Path.Combine(images, "Logos", "DefaultReportsLogo.png"), "default");

            new DeployReports(ServerUrl(), Root, "console.local").CheckPrerequisits();

            // An empty server path checks the root folder itself.
            Assert.Equal("Folder", Type(""));
            Assert.Equal("default", File.ReadAllText(Path.Combine(images, "ReportsLogo.png")));
        }

        [Fact]
        public void CheckPrerequisits_RefusesWithoutFullAccess()
        {
            // Operations belongs to the current stub server and is shared, so the finally block
            // restores Delete for later tests.
            var operations = Stubs.Servers.ReportServer.Current.Operations;
            operations.Remove("Delete");
            try
            {
                var ex = Assert.Throws<DeployReportsException>(() => new DeployReports(ServerUrl(), Root, "console.local").CheckPrerequisits());
                Assert.Equal("NoAccess", ex.Message);
            }
            finally
            {
                operations.Add("Delete");
            }
        }

        /// <summary>
        /// The three cases are null, a path without a leading slash and the bare slash.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Root")]
        [InlineData("/")]
        public void Constructor_RefusesInvalidRoot(string root)
        {
            Assert.Throws<DeployReportsException>(() => new DeployReports(ServerUrl(), root, "console.local"));
        }

        [Fact]
        public void CreateRootDataSource_BothOverloadsCreateSharedSources()
        {
            var deployer = Deployer(withDataSource: false);
            // The first source uses SQL credentials. The second uses integrated security with no
            // user or password.
            deployer.CreateRootDataSource("Sql", "stored", ConnectionType.SqlServer, "Data Source=127.0.0.1", "sa", "pw", ConnectionAuthentication.SqlSql);
            deployer.CreateRootDataSource("Win", null, ConnectionType.SqlServer, "Data Source=127.0.0.1", null, null, ConnectionAuthentication.WinWin, Security.Integrated);

            Assert.Equal("DataSource", Type("/Sql"));
            Assert.Equal("DataSource", Type("/Win"));
        }

        [Fact]
        public void DeployFolder_DeploysTreeSetsConsoleUrlAndReportsProgress()
        {
            // Report1 carries a report ID and Report2 none, so both predefined and custom reports
            // are covered.
            Rdl("General/Report1.rdl", Guid.NewGuid().ToString());
            Rdl("Inventory/Report2.rdl", null);
            var deployer = Deployer();
            deployer.Progress = new ProgressInfo();

            // The return value is the warning count. It is zero because the deployer created the
            // ValnonexDS source that every RDL refers to.
            Assert.Equal(0, deployer.DeployFolder(LocalRoot, ""));

            // Server names are the file names lowercased and without .rdl.
            Assert.Equal("Report", Type("/General/report1"));
            Assert.Equal("Report", Type("/Inventory/report2"));
            Assert.Equal(100, deployer.Progress.Percent);
            Assert.Equal(Root + "/Inventory/report2", deployer.Progress.Current);
            using (var rs = new ReportingService2010 { Url = ServerUrl() })
            {
                ItemParameter url = rs.GetItemParameters(Root + "/General/report1", null, false, null, null).Single(p => p.Name == "U4UCONSOLEURL");
                Assert.Equal(new[] { "http://console.local/SPS" }, url.DefaultValues);
            }
        }

        [Fact]
        public void DeployFolder_UpdatesReportWhenDefinitionDiffers()
        {
            string file = Rdl("General/Report1.rdl", null);
            var deployer = Deployer();
            deployer.DeployFolder(LocalRoot, "General");
            // Only the Height changes, which is enough for the second run to replace the stored
            // definition byte for byte.
            file = Rdl("General/Report1.rdl", null, "2in");

            deployer.DeployFolder(LocalRoot, "General");

            Assert.Equal(File.ReadAllBytes(file), Server.GetItemDefinition(Root + "/General/report1"));
        }

        [Fact]
        public void DeployFolder_DeletesObsoletePredefinedAndLegacyReportsKeepsCustom()
        {
            Rdl("General/Predefined.rdl", Guid.NewGuid().ToString());
            Rdl("General/Custom.rdl", null);
            Rdl("General/Legacy.rdl", null);
            Rdl("Old/Gone.rdl", Guid.NewGuid().ToString());
            Rdl("Mixed/Mine.rdl", null);
            var deployer = Deployer();
            deployer.DeployFolder(LocalRoot, "");
            foreach (string f in new[] { "General/Predefined.rdl", "General/Custom.rdl", "General/Legacy.rdl", "Old/Gone.rdl", "Mixed/Mine.rdl" })
                File.Delete(Path.Combine(LocalRoot, f));
            Directory.Delete(Path.Combine(LocalRoot, "Old"));
            Directory.Delete(Path.Combine(LocalRoot, "Mixed"));
            File.WriteAllText(Path.Combine(LocalRoot, "LegacyReports.xml"), "<reports><report serverUrl=\"/General/Legacy\" /></reports>");

            // Before this run, every report was deployed, then the local files were removed and
            // Legacy was listed by server path. Reports with an ID (Predefined, Gone) and listed
            // legacy reports are deleted, and so is the Old folder. Reports without an ID (Custom,
            // Mine) stay.
            deployer.DeployFolder(LocalRoot, "");

            Assert.Equal("Unknown", Type("/General/predefined"));
            Assert.Equal("Unknown", Type("/General/legacy"));
            Assert.Equal("Report", Type("/General/custom"));
            Assert.Equal("Unknown", Type("/Old"));
            Assert.Equal("Report", Type("/Mixed/mine"));
        }

        [Fact]
        public void DeployFile_CreatesFoldersAndReport()
        {
            Rdl("A/B/Single.rdl", Guid.NewGuid().ToString());

            // The relative path decides the server folders, so A and B are created under the root.
            int warnings = Deployer().DeployFile(LocalRoot, Path.Combine("A", "B", "Single.rdl"));

            Assert.Equal(0, warnings);
            Assert.Equal("Folder", Type("/A/B"));
            Assert.True(Server.GetReportIDServer(Root + "/A/B/Single", out Guid id) && id != Guid.Empty);
        }

        [Fact]
        public void DeployFile_CountsWarningWhenRootDataSourceIsMissing()
        {
            Rdl("Single.rdl", null);

            // The missing ValnonexDS source counts as one warning rather than an exception.
            Assert.Equal(1, Deployer(withDataSource: false).DeployFile(LocalRoot, "Single.rdl"));
        }

        [Fact]
        public void DeployFile_RefusesWrongExtension()
        {
            File.WriteAllText(Path.Combine(LocalRoot, "notes.txt"), "x");

            // Assert.Throws needs the exact type, so this is a plain Exception.
            var ex = Assert.Throws<Exception>(() => Deployer().DeployFile(LocalRoot, "notes.txt"));
            Assert.Equal("WrongExtension", ex.Message);
        }
    }
}
