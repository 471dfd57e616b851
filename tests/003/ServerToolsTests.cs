/*
 * Covers helpers that mostly reach outside the test process: the metering report over certificate
 * files, credentials saved under the base folder, host reboot, desktop color, form publishing and
 * the 30/360 day count. Certificate writes one XML certificate file per product into a
 * certificates folder and returns that folder for GenerateReport. Where a call needs the SQL
 * Server or the operating system, the tests check how the failure is reported instead of expecting
 * success.
 */
using System;
using System.IO;
using System.Linq;
using Valnonex.CUSTUtility.Core;
using Valnonex.CUSTUtility.Core.Metering;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>Metering report, stored credentials, host administration, form publishing.</summary>
    public class ServerToolsTests : Part003Fixture
    {
        private string Certificate(string product, string validUntil)
        {
            string folder = Path.Combine(BasePath, "certificates");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, product + ".certificate"),
                "<Certificate ID=\"" + product + "-1\" Product=\"" + product + "\" CustomerName=\"Example Ltd\" Count=\"10\" Eval=\"true\" "
                + "CreationDate=\"2024-01-01T00:00:00\" ValidUntil=\"" + validUntil + "\" />");
            return folder;
        }

        [Fact]
        public void GenerateReport_lists_the_certificates_sorted_by_product_and_skips_queries_the_server_cannot_answer()
        {
            Certificate("B-Prod", "2030-06-30T00:00:00");
            // The products differ in case on purpose: ordinal order would put B-Prod before
            // a-prod, so the expected order shows a case-insensitive sort.
            string folder = Certificate("a-prod", "9999-12-31T00:00:00");

            var report = SystemMetering.GenerateReport(Connection, folder);

            // RelevantDevices needs the SQL Server, which cannot be reached, so it stays null
            // while the certificates are still listed.
            Assert.Null(report.RelevantDevices);
            Assert.Equal(new[] { "a-prod", "B-Prod" }, report.Certificates.Select(c => c.Product));
            // The maximum date as ValidUntil is reported as null, while a real date is kept.
            Assert.Null(report.Certificates[0].ValidUntil);
            Assert.Equal(new DateTime(2030, 6, 30), report.Certificates[1].ValidUntil);
            Assert.True(report.Certificates[1].Eval);
        }

        [Fact]
        public void Saved_credentials_are_encrypted_in_the_local_folder_and_read_back()
        {
            var connection = new SvDataLayerConnection(BasePath, Connection);
            connection.SaveCredentials(new SvDataLayerConnection.DataLayerCredentials { Domain = "CORP", Account = "svc", Password = "pw" });

            // Reads every line of every file under the base folder and checks that the plain
            // password appears in none of them.
            Assert.DoesNotContain(Directory.GetFiles(BasePath, "*", SearchOption.AllDirectories).SelectMany(File.ReadAllLines), line => line == "pw");
            var read = connection.LoadCredentials();
            Assert.Equal(new[] { "CORP", "svc", "pw" }, new[] { read.Domain, read.Account, read.Password });
        }

        [Fact]
        public void Saving_credentials_without_an_account_removes_them()
        {
            var connection = new SvDataLayerConnection(BasePath, Connection);
            connection.SaveCredentials(new SvDataLayerConnection.DataLayerCredentials { Domain = "CORP", Account = "svc", Password = "pw" });
            // Credentials without an account remove the saved ones; LoadCredentials still returns
            // an object, only with a null Account.
            connection.SaveCredentials(new SvDataLayerConnection.DataLayerCredentials());
            Assert.Null(connection.LoadCredentials().Account);
        }

        [Fact]
        public void RebootHost_reaches_the_management_call_and_reports_what_the_runtime_raises()
        {
            Assert.ThrowsAny<Exception>(() => ConnectionString.RebootHost("127.0.0.1", "admin", "pw", "CORP"));
        }

        [Fact]
        public void Wallpaper_color_reaches_the_system_call_and_reports_its_error()
        {
            // The failure comes back as a result with a fixed message, not as an exception.
            var result = Wallpaper.SetColor(System.Drawing.Color.Red);
            Assert.False(result.Ok);
            Assert.Equal("Desktop color could not be set.", result.Message);
        }

        [Fact]
        public void PublishForm_generates_the_form_under_the_installation_folder_and_flags_the_page_published()
        {
            var objectId = new Guid("a3f0c2d1-0003-4000-8000-000000000710");
            Directory.CreateDirectory(Path.Combine(BasePath, "Web", "Forms"));
            File.WriteAllText(Path.Combine(BasePath, "Web", "Forms", "Contact.ascx"), "<%@ Control %>");
            var page = new DialogPageInfo { ObjectID = objectId, TypeName = "SPSContactType" };

            // Source and target are relative to the Web folder of the installation path; the
            // target starts with the source's content, gains a Field element for the type's Phone
            // attribute, and is recorded on the page's dialog-tab row under the /SPS prefix.
            var result = CommonUtils.PublishForm(page, BasePath, "Forms/Contact.ascx", "Forms/Contact.aspx");

            Assert.True(result.Ok, result.Message);
            string target = File.ReadAllText(Path.Combine(BasePath, "Web", "Forms", "Contact.aspx"));
            Assert.StartsWith("<%@ Control %>", target);
            Assert.Contains("<Field Name=\"Phone\" />", target);
            var row = talnerex.SPS.DataLayer.ObjectRequest.GetSPSObject(new Guid("835dbf3e-4d03-49c1-87cb-bbdaa0dcfebe"), objectId)["SPSContentClassObjectDialogTab"];
            Assert.True(Convert.ToBoolean(row["IsPublished"]));
            Assert.Equal("/SPS/Forms/Contact.aspx", row["ContentUserControl"]);
        }

        [Theory]
        [InlineData("\\\\server\\share")]
        [InlineData("install")]
        public void PublishForm_refuses_a_network_or_relative_installation_path(string installationPath)
        {
            var page = new DialogPageInfo { ObjectID = Guid.NewGuid(), ContentUserControl = "/SPS/Forms/Form.ascx" };
            // A UNC path and a relative path are both refused with the same message.
            var result = CommonUtils.PublishForm(page, installationPath, null, "Forms/Form.aspx");
            Assert.False(result.Ok);
            Assert.Equal("The local installation path is not set ot not rooted as local.", result.Message);
        }

        [Fact]
        public void Days360_in_USA_style_counts_day_31_and_the_end_of_February_as_30()
        {
            // USA style: a start day of 30 or 31 makes an end day of 31 count as 30, so 2 x 30 +
            // (30 - 30) = 60.
            Assert.Equal(60, CommonUtils.Days360(new DateTime(2023, 1, 30), new DateTime(2023, 3, 31), Days360Style.USA));
            // February 28, 2023 is the month's last day, so it counts as day 30: 1 x 30 + (30 -
            // 30) = 30.
            Assert.Equal(30, CommonUtils.Days360(new DateTime(2023, 2, 28), new DateTime(2023, 3, 31), Days360Style.USA));
            // When both dates are the last day of February, both count as 30: 12 x 30 + 0 = 360.
            Assert.Equal(360, CommonUtils.Days360(new DateTime(2023, 2, 28), new DateTime(2024, 2, 29), Days360Style.USA));
            // A start day of 29 leaves the end day at 31: 2 x 30 + (31 - 29) = 62.
            Assert.Equal(62, CommonUtils.Days360(new DateTime(2023, 1, 29), new DateTime(2023, 3, 31), Days360Style.USA));
        }
    }
}
