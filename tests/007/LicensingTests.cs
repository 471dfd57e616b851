/*
 * Tests license certificates and licensed-item filtering. The certificate manager is looked up by
 * type name and built through the container. The tests share one application folder per process,
 * and the constructor deletes its Certificates subfolder so every test starts without
 * certificates. Each test that needs a certificate writes it into that folder first.
 */
extern alias p007;
using System;
using System.IO;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Platform.Licensing;
using p007::Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Licensing;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class LicensingTests : Part007Fixture
    {
        // The certificate folder is read once per process (a static of the manager), so these tests share one application folder.
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "h007-licensing-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        /// <summary>
        /// Deleting the subfolder recursively resets the shared folder, so one test's certificate
        /// files never reach another test.
        /// </summary>
        public LicensingTests() : base(null, Folder)
        {
            if (Directory.Exists(Path.Combine(Folder, "Certificates"))) Directory.Delete(Path.Combine(Folder, "Certificates"), true);
        }

        /// <summary>
        /// Looks the type up by full name in the assembly that holds LicenseCheck and lets the
        /// container build it, giving a new instance per call.
        /// </summary>
        private ILicenseCertificatesManager CertificatesManager() =>
            (ILicenseCertificatesManager)Container.Activate(typeof(LicenseCheck).Assembly.GetType("Valnonex.Pandora.BizLogic.Licensing.LicenseCertificatesManager"));

        [Fact]
        public void GetCertificates_RefusesAnUnsignedCertificate()
        {
            Directory.CreateDirectory(Path.Combine(AppFolder, "Certificates"));
            // The certificate XML carries no signature, so it must be reported as not signed.
            File.WriteAllText(Path.Combine(AppFolder, "Certificates", "product.certificate"), "<Certificate Product=\"M42ServiceDesk\" />");

            var certificate = CertificatesManager().GetCertificates().Single();

            Assert.Equal("product.certificate", certificate.FileName);
            // Invalid is treated as bit flags and only bit 2 is checked; for example, Invalid = 3
            // gives 3 & 2 = 2 and passes.
            Assert.Equal(2, certificate.Invalid & 2);
            Assert.Contains("Certificate.NotSigned", certificate.Message);
        }

        [Fact]
        public void GetCertificates_MissingFolderIsAnError()
        {
            // The constructor removed the Certificates folder, so reading certificates must throw
            // instead of returning an empty list.
            Assert.Throws<PandoraException>(() => CertificatesManager().GetCertificates());
        }

        [Fact]
        public void GetManagedObjects_CountsActiveUsersAndAssetsInUse()
        {
            var managed = CertificatesManager().GetManagedObjects();

            // The expected counts come from the seed: two active users and one asset in use.
            Assert.Equal(2, managed.Users);
            Assert.Equal(1, managed.Assets);
        }

        [Fact]
        public void FilterLicensedItems_KeepsOnlyItemsThatSkipTheCheck()
        {
            var check = new LicenseCheck(Container.Get<ILicenseProvider>());
            var items = new[] { new ApplicationItem { Id = Guid.NewGuid() }, new ApplicationItem { Id = Guid.NewGuid() } };
            ((ILicensedItem)items[1]).SkipLicenseChecking = true;

            Assert.Equal(new[] { items[1] }, check.FilterLicensedItems(items).ToArray());
        }
    }
}
