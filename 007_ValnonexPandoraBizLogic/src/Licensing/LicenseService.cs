namespace Valnonex.Pandora.BizLogic.Licensing
{
    using System;
    using System.Linq;

    using Valnonex.Pandora.Contracts.Licensing;
    using Valnonex.StorageService.Contracts;
    using Valnonex.StorageService.Contracts.DataContracts;

    /// <summary>
    /// LicenseService
    /// </summary>
    public sealed class LicenseService : ILicenseService
    {
        /// <summary>
        /// The license certificates manager
        /// </summary>
        private readonly ILicenseCertificatesManager licenseCertificatesManager;

        /// <summary>
        /// The storage service
        /// </summary>
        private readonly IStorageService storageService;

        /// <summary>
        /// The license subscriptions manager
        /// </summary>
        private readonly ILicenseSubscriptionsManager licenseSubscriptionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseService" /> class.
        /// </summary>
        /// <param name="licenseCertificatesManager">The license certificates manager.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="licenseSubscriptionsManager">The license subscriptions manager.</param>
        public LicenseService(ILicenseCertificatesManager licenseCertificatesManager, IStorageService storageService, ILicenseSubscriptionsManager licenseSubscriptionsManager)
        {
            this.licenseCertificatesManager = licenseCertificatesManager;
            this.storageService = storageService;
            this.licenseSubscriptionsManager = licenseSubscriptionsManager;
        }

        /// <summary>
        /// Gets the certificates.
        /// </summary>
        /// <returns>LicenseCertificate[].</returns>
        public LicenseCertificate[] GetCertificates()
        {
            // The cache is cleared first, so this call always reloads certificates and counts.
            licenseCertificatesManager.ClearCache();
            return licenseCertificatesManager.GetCertificates();
        }

        /// <summary>
        /// Gets the available products.
        /// </summary>
        /// <returns>System.String[].</returns>
        public string[] GetAvailableProducts() => this.licenseSubscriptionsManager.GetAvailableProducts();

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="id">The value.</param>
        /// <returns>LicenseCertificate.</returns>
        public LicenseCertificate GetCertificate(string id)
        {
            // Ids are stored lowercase, so the argument is lowercased to match; a null id throws.
            return this.licenseCertificatesManager.GetCertificates().FirstOrDefault(cert => cert.Id == id.ToLower());
        }

        /// <summary>
        /// Deletes the certificate.
        /// </summary>
        /// <param name="id">The value.</param>
        /// <returns>System.Boolean.</returns>
        public bool DeleteCertificate(string id)
        {
            // Only the caches are cleared; nothing is deleted and the result is always false.
            licenseCertificatesManager.ClearCache();
            licenseSubscriptionsManager.ClearCache();
            return false;
        }

        /// <summary>
        /// Gets the managed objects.
        /// </summary>
        /// <returns>ManagedObjects.</returns>
        public ManagedObjects GetManagedObjects()
        {
            // Clearing also drops the certificate cache, so the next certificate read is rebuilt
            // with the new counts.
            licenseCertificatesManager.ClearCache();
            return licenseCertificatesManager.GetManagedObjects();
        }

        /// <summary>
        /// Gets the license usage reports.
        /// </summary>
        /// <returns>LicenseUsageReport[].</returns>
        public LicenseUsageReport[] GetLicenseUsageReports()
        {
            var result = new System.Collections.Generic.List<LicenseUsageReport>();
            var systemPath = new Guid("C73DB39A-B90E-C9FB-1097-08D7013EB5FE");
            var files = this.storageService.GetFiles(systemPath, string.Empty);
            // Only fully uploaded files count, newest first, so the first match per type is the
            // latest report.
            var reports = files?.Where(x => x.Uploaded).OrderByDescending(x => x.UpdatedOn).ToList();
            if (reports == null || reports.Count == 0)
            {
                // With no reports this returns null rather than an empty array.
                return null;
            }

            // Each type adds at most one entry, in this fixed order.
            this.AddReportPathWithData(LicenseReportType.m42TestReport, reports, result);
            this.AddReportPathWithData(LicenseReportType.m42ServiceManager, reports, result);

            return result.ToArray();
        }

        private void AddReportPathWithData(LicenseReportType reportType,System.Collections.Generic.List<StorageFileInfo> reports, System.Collections.Generic.List<LicenseUsageReport> result)
        {
            // A report matches its type by a case-insensitive file extension equal to the enum
            // name.
            var report = reports.FirstOrDefault(x => x.Name.EndsWith("." + reportType.ToString(), StringComparison.OrdinalIgnoreCase));
            if (report != null)
            {
                result.Add(new LicenseUsageReport
                               {
                                   FileId = report.UniqueFileId,
                                   Type = reportType
                               });
            }

        }
    }
}
