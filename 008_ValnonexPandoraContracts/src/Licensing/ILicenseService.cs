/*
 * Declares reading all certificates or one by string id, deleting one with a bool result, and
 * listing products, managed objects and usage reports.
 */
namespace Valnonex.Pandora.Contracts.Licensing
{
    public interface ILicenseService
    {
        LicenseCertificate[] GetCertificates();
        string[] GetAvailableProducts();
        LicenseCertificate GetCertificate(string id);
        bool DeleteCertificate(string id);
        ManagedObjects GetManagedObjects();
		LicenseUsageReport[] GetLicenseUsageReports();
    }
}
