/*
 * Builds the list of license certificates from the "*.certificate" files in a Certificates folder
 * under the application base path, and marks each one with validity flags and messages. Each file
 * is checked against an embedded DSA public key; if the file is unsigned or corrupted, the raw XML
 * is read instead and parsed into a LicenseCertificate. After all files are parsed, user and asset
 * counts are queried and compared with each product's newest certificate, and non-active
 * duplicates are flagged. Problems are recorded by OR-ing bit values into Invalid, so several can
 * be set at once. Certificates and counts are held in two optional caches under fixed keys, which
 * ClearCache empties so the next call reloads.
 */
namespace Valnonex.Pandora.BizLogic.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    using Valnonex.Common;
    using Valnonex.Common.Collections;
    using Valnonex.Common.Extensions;
    using Valnonex.Pandora.Contracts.Licensing;
    using Valnonex.Resources;

    using talnerex.SPS.Config;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.Licensing;
    using Provider = talnerex.SPS.Config.Provider;

    /// <summary>
    /// LicenseCertificatesManager
    /// </summary>
    internal sealed class LicenseCertificatesManager : ILicenseCertificatesManager
    {
        #region Fields

        /// <summary>
        /// The certificates path
        /// </summary>
        private static readonly Lazy<string> CertificatesPath = new Lazy<string>(
            () => Path.Combine(Path.GetFullPath(Provider.Instance.ApplicationBasePath), "Certificates"));

        /// <summary>
        /// The public DSA key
        /// </summary>
        private const string PublicDsaKey =
            "<DSAKeyValue><P>uGFu6hUT4taK8Auu/4dlMFCagf9CARQPVCrYz5iOr8H7fsInLDO9mpah0irBF8X1/80zdEVVPkW1rF+3uI6k4OQCkLtZD6RIN5kfZqy4TlvjPtLYksazzDN+++8G25akSPH/DZajOnjkeYP/k26NhSc11unYNsheEucHNoL7IcE=</P><Q>1RBsLXcSCDMrZY37yryhylEeOi0=</Q><G>D7XF4U1FDsrrzpob9T7AtZHektTSqmgnDYk5nVDILiy7UnE56jlutgfjca1QbiWTdaMVGUXzVjVO0CCJFOXJJ/4a2zAYNLgeKHurDDktGca6szzrZFJCiTAtIqovV9xq63/J6VN9N0Ck9V1nVU+CPjcJTvxjR5Q9MYb/EbOvk6g=</G><Y>htPcG1Y4lVvlqJc08f1UA9vhzYtiVP1XeH1/X8BkimaWdBxmF5lJfEvWfU55981oWavvI4BACjT4jXDRhtcXldaORCXyTW5VFv6lbcdhZdLiaWAX5oK8q+KZ8WdI57Khp9US78+uqHfo0w4lwCWWqdEqNL6o5zcMlY567cz3CCM=</Y><J>3YlHxrburLaUf4rVFUhywpb5bVTHbP3XJgX7bDWOAZNfvtREqc1cq9aD3Xbkye3auNqBqM/QFBd3k4rnYCZKvAQqgF6r8jAo4jranEnfHFNt1FvGCr++q8KoCLOkPF0hNCrxfmBH9Y2MvYDA</J><Seed>7YApmqm6FsNnPjJnwfVCje5qNWQ=</Seed><PgenCounter>DQ==</PgenCounter></DSAKeyValue>";

        /// <summary>
        /// The dsa
        /// </summary>
        private static readonly Lazy<DSA> Dsa = new Lazy<DSA>(
            () =>
                {
                    // Built once on first use and shared by all instances; only the public
                    // parameters from the embedded XML are imported.
                    DSA dsa = DSA.Create();
                    dsa.FromXmlString(PublicDsaKey);
                    return dsa;
                });

        /// <summary>
        ///    the license certificates cache
        /// </summary>
        private readonly ICollectionCache<string, LicenseCertificate[]> _licenseCertificatesCache;

        /// <summary>
        /// The license certificates cache key
        /// </summary>
        private const string LicenseCertificatesCacheKey = "LicenseCertificates";

        /// <summary>
        ///   the managed objects cache
        /// </summary>
        private readonly ICollectionCache<string, ManagedObjects> _managedObjectsCache;

        /// <summary>
        /// The managed objects cache key
        /// </summary>
        private const string ManagedObjectsCacheKey = "ManagedObjects";

        /// <summary>
        ///    The log
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// The system user identifier
        /// </summary>
        private const string SystemUserId = "331c52c5-a620-ea11-57a2-305a3a7f938c";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseCertificatesManager" /> class.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="cacheProvider">The cache provider.</param>
        public LicenseCertificatesManager(ILog log, ICacheProvider cacheProvider)
        {
            // A null cache provider leaves both caches null. The getters then reload from disk and
            // database on every call, and ClearCache does nothing.
            this._log = log;
            if (cacheProvider != null)
            {
                this._licenseCertificatesCache = cacheProvider.Create<string, LicenseCertificate[]>();
                this._managedObjectsCache = cacheProvider.Create<string, ManagedObjects>();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the main certificate name.
        /// </summary>
        /// <value>The main certificate name.</value>
        public string MainCertificateName => "m42ServiceManagementPlatform";

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void ClearCache()
        {
            // Only these two keys are ever stored, so removing them empties everything this class
            // caches. The next GetCertificates or GetManagedObjects call rebuilds it.
            this._licenseCertificatesCache?.RemoveEntry(LicenseCertificatesCacheKey);
            this._managedObjectsCache?.RemoveEntry(ManagedObjectsCacheKey);
        }

        /// <summary>
        /// Gets the certificates.
        /// </summary>
        /// <returns>LicenseCertificate[].</returns>
        public LicenseCertificate[] GetCertificates()
        {
            // Without a cache, each call rescans the folder and any exception from
            // LoadCertificates reaches the caller. With a cache, LoadCertificates runs only when
            // the key is absent, and a null cached result is replaced by an empty array.
            return this._licenseCertificatesCache == null
                       ? this.LoadCertificates()
                       : this._licenseCertificatesCache.AddOrGetExisting(
                             LicenseCertificatesCacheKey,
                             this.LoadCertificates) ?? Array.Empty<LicenseCertificate>();
        }

        /// <summary>
        /// Gets the managed objects.
        /// </summary>
        /// <returns>ManagedObjects.</returns>
        public ManagedObjects GetManagedObjects()
        {
            // Same pattern as GetCertificates: the database counts are queried once per cache
            // lifetime, and a null result becomes an empty ManagedObjects. LoadCertificates also
            // calls this, so reloading certificates fills the counts cache as well.
            return this._managedObjectsCache == null
                       ? GetManagedObjectsInternal()
                       : this._managedObjectsCache.AddOrGetExisting(ManagedObjectsCacheKey, GetManagedObjectsInternal)
                         ?? new ManagedObjects();
        }

        /// <summary>
        /// Determines whether [is certificate expiring] [the specified certificate].
        /// </summary>
        /// <param name="cert">The certificate.</param>
        /// <returns><c>true</c> if [is certificate expiring] [the specified certificate]; otherwise, <c>false</c>.</returns>
        public bool IsCertificateExpiring(LicenseCertificate cert)
        {
            // A certificate with no ValidUntil, or one already past it, returns false here. Expiry
            // itself is flagged separately with bit 4 in LoadCertificate.
            if (!cert.ValidUntil.HasValue || cert.ValidUntil < DateTime.Now)
            {
                return false;
            }

            // With an EndDate, the answer is whether that end date has passed. Without one, it is
            // whether ValidUntil falls within the next 30 days: ValidUntil 10 days ahead gives
            // true, 40 days ahead gives false. This uses the current time of day, unlike the
            // date-only 28-day check in LoadCertificate.
            return cert.EndDate.HasValue
                       ? cert.EndDate < DateTime.Now
                       : cert.ValidUntil < DateTime.Now.AddDays(30);
        }

        /// <summary>
        /// Determines whether [is esm main certificate expiring] [the specified valid until].
        /// </summary>
        /// <param name="validUntil">The valid until.</param>
        /// <returns><c>true</c> if [is esm main certificate expiring] [the specified valid until]; otherwise, <c>false</c>.</returns>
        public bool IsEsmMainCertificateExpiring(out DateTime? validUntil)
        {
            // Matches on the Product name read from the certificate XML. If several certificates
            // share the main name, the first in array order is used, whether or not it is the
            // active one.
            var cert = this.GetCertificates().FirstOrDefault(c => c.Product == this.MainCertificateName);
            if (cert == null)
            {
                // A null date with false means no certificate with the main product name was
                // found.
                validUntil = null;
                return false;
            }

            // The date is returned even when the check below gives false, for example for a
            // certificate that has already expired.
            validUntil = cert.ValidUntil;
            return this.IsCertificateExpiring(cert);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>LicenseCertificate.</returns>
        private LicenseCertificate GetCertificate(string filePath)
        {
            // Null is returned only for an empty path; LoadCertificates filters these out, and
            // every real file yields a non-null certificate.
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            this._log.Debug("Loading certificate file '" + filePath + "'.");
            string certificateData = null;
            var isNotSigned = false;
            var isCorrupted = false;

            var sbError = new StringBuilder();
            try
            {
                // Verifies the file's signature with the shared public key and returns its
                // payload. Any exception type other than the two caught below propagates out
                // through LoadCertificates.
                certificateData = SignedFile.GetData(filePath, Dsa.Value);
            }
            catch (FileNotSignedException)
            {
                isNotSigned = true;
                sbError.Append(GRM.GetString(typeof(LicenseCertificatesManager), "Certificate.NotSigned"));
                this._log.Debug("Certificate file '" + filePath + "' not signed.");
            }
            catch (FileCorruptedException ex)
            {
                isCorrupted = true;
                sbError.Append(ex.Message + "<br />");
                this._log.Debug(ex.Message);
            }

            // Unsigned or corrupted files are still read as plain text so their details can be
            // listed. They keep the error text and get an Invalid bit set below.
            if (isNotSigned || isCorrupted)
            {
                try
                {
                    // If this read also fails, certificateData stays null and LoadCertificate
                    // returns an empty certificate.
                    certificateData = GetCertificateData(filePath);
                }
                catch (Exception ex)
                {
                    sbError.Append(GRM.GetString(typeof(LicenseCertificatesManager), "Certificate.ReadFailed"));
                    this._log.Debug(GetString("Certificate.Error", filePath), ex);
                }
            }

            LicenseCertificate cert = null;
            // Malformed XML or an unreadable end date throws from LoadCertificate. The error is
            // only logged and an empty certificate is used, so one bad file does not stop the
            // others from loading.
            try
            {
                cert = LoadCertificate(certificateData);
            }
            catch (Exception ex)
            {
                this._log.Debug(
                    GetString("Certificate.Error", filePath),
                    ex);
            }

            // Ensures a result object, so the file still appears in the list, identified by its
            // file name.
            cert = cert ?? new LicenseCertificate();

            // File name without its folder; for ".../Certificates/a.certificate" it is
            // "a.certificate".
            cert.FileName = Path.GetFileName(filePath);
            // Bit 2 marks an unsigned file and bit 1 a corrupted one. OR keeps any bits
            // LoadCertificate already set, such as 4 for expired.
            if (isNotSigned)
            {
                cert.Invalid |= 2;
            }

            if (isCorrupted)
            {
                cert.Invalid |= 1;
            }

            if (sbError.Length > 0)
            {
                // Messages from parsing come first, followed by the file-level errors collected
                // above.
                cert.Message = $"{cert.Message}{sbError.ToString()}";
            }

            return cert;
        }

        /// <summary>
        /// Checks the duplicated.
        /// </summary>
        /// <param name="certificates">The certificates.</param>
        private static void CheckDuplicated(LicenseCertificate[] certificates)
        {
            if (certificates == null || certificates.Length == 0)
            {
                return;
            }

            // Products that occur on more than one certificate; for example, two files for product
            // A and one for B give [A].
            var duplicateProductsList = certificates.GroupBy(cert => cert.Product)
                .Where(g => g.Count() > 1)
                .Select(cert => cert.Key)
                .ToArray();

            for (var i = 0; i < certificates.Length; i++)
            {
                var cert = certificates[i];
                // Reads IsActive, which CheckExceededLimit sets. Only the non-active certificates
                // of a duplicated product get bit 64; the active one is left unflagged.
                if (!cert.IsActive && duplicateProductsList.Contains(cert.Product))
                {
                    cert.Invalid |= 64;
                    cert.Message = cert.Message + GRM.GetString(typeof(LicenseCertificatesManager), "Certificate.Duplicated");
                }
            }
        }

        /// <summary>
        /// Checks the exceeded limit.
        /// </summary>
        /// <param name="certificates">The certificates array.</param>
        /// <param name="managedObjects">The managed objects.</param>
        private static void CheckExceededLimit(LicenseCertificate[] certificates, ManagedObjects managedObjects)
        {
            // Sorted newest first, then one entry is kept per product, so each product's most
            // recently created certificate counts as active. Certificates without a parsed
            // creation date sort last.
            var activeLicensesIds = certificates
                .OrderByDescending(cert => cert.CreationDate)
                .DistinctBy(cert => cert.Product)
                .Select(cert => cert.Id)
                .ToArray();

            for (var i = 0; i < certificates.Length; i++)
            {
                var cert = certificates[i];
                // Method 5 licenses are measured against the asset count and every other method
                // against the user count, matching the display text chosen in LoadCertificate.
                var count = cert.Method == 5 ? managedObjects.Assets : managedObjects.Users;

                // Only the active certificate of each product gets IsActive, a usage display and
                // limit checks; older ones keep IsActive false.
                if (activeLicensesIds.Contains(cert.Id))
                {
                    cert.IsActive = true;
                    cert.CountDisplay = string.Format(
                        GRM.GetString(typeof(LicenseCertificatesManager), "Licensing.Count"),
                        count,
                        cert.Count);
                    // Over the limit means strictly more objects than licensed: Count 100 with 101
                    // users sets bit 8, while 100 users does not.
                    if (cert.Count + 1 <= count)
                    {
                        cert.Invalid |= 8;
                        cert.Message = cert.Message +
                                       GRM.GetString(
                                           typeof(LicenseCertificatesManager),
                                           "Certificate.ExceededLimit");
                    }
                    else
                    {
                        // Otherwise a warning is raised once usage reaches 95 percent but stays
                        // below the licensed count, using integer division. Count 20 with 19 users
                        // gives 1900/20 = 95, so bit 32 is set; 18 users gives 90 and no flag.
                        // Equal counts skip both flags.
                        if (cert.Count <= 0 || !(cert.Count > count) || !(count * 100 / cert.Count >= 95))
                        {
                            continue;
                        }

                        cert.Invalid |= 32;
                        cert.Message = cert.Message +
                                       GRM.GetString(
                                           typeof(LicenseCertificatesManager),
                                           "Certificate.ExceededLimitInSoon");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the certificate data.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>System.String.</returns>
        private static string GetCertificateData(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                var data = reader.ReadToEnd();
                // Drops everything up to and including the first " -->" (four characters), then
                // any leading whitespace. For example, "<!-- x -->\r\n<authorization .../>"
                // becomes "<authorization .../>". Without such a marker, the whole text is kept.
                var index = data.IndexOf(" -->", StringComparison.Ordinal);
                if (index != -1)
                {
                    data = data.Substring(index + 4);
                }

                return data.TrimStart(' ', '\n', '\r', '\t');
            }
        }

        /// <summary>
        /// Converts to date time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>DateTime.</returns>
        private static DateTime ConvertToDateTime(string dateTime)
        {
            // The "s" pattern is the invariant sortable form yyyy-MM-ddTHH:mm:ss. Any other shape,
            // or an empty string, throws, and the callers handle that.
            return DateTime.ParseExact(dateTime, "s", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>System.String.</returns>
        private static string GetString(string name)
        {
            return GRM.GetString(typeof(LicenseCertificatesManager), name);
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>System.String.</returns>
        private static string GetString(string name, params object[] args)
        {
            // File paths and parsed values are passed in as format arguments for the resource
            // text.
            return string.Format(GRM.GetString(typeof(LicenseCertificatesManager), name), args);
        }

        /// <summary>
        /// Gets the managed objects in SPS.
        /// </summary>
        /// <returns>ManagedObjects.</returns>
        internal static ManagedObjects GetManagedObjectsInternal()
        {
            // Two count queries are built: users not in the excluded states and not the fixed
            // system user, and assets in the listed states.
            var result = new FragmentRequestList
                             {
                                 new FragmentRequestBase(
                                     "SPSUserClassBase",
                                     ColumnSelectOption.CountAll,
                                     "ID")
                                           {
                                               IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.Silent,
                                               Where = "T(SPSCommonClassBase).State NOT IN (2026,2024,2025) AND ID <> '" + SystemUserId + "'"
                                         },
                                 new FragmentRequestBase(
                                     "SPSAssetClassBase",
                                     ColumnSelectOption.CountAll,
                                     "ID")
                                           {
                                               IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.Silent,
                                               Where =
                                                   "T(SPSCommonClassBase).State IN (700,702,704,706,708,710)"
                                         }
                             };

            // Load runs inside a BizLogicSecurityContext scope that is disposed right afterwards,
            // even if Load throws.
            using (new BizLogicSecurityContext())
            {
                result.Load();
            }

            var dataSet = result.ListDataSet;

            // Each count is the row count of the result table named after the queried class.
            var managedObjects = new ManagedObjects { Users = dataSet.Tables["SPSUserClassBase"].Rows.Count, Assets = dataSet.Tables["SPSAssetClassBase"].Rows.Count };

            return managedObjects;
        }

        /// <summary>
        /// Loads the certificates.
        /// </summary>
        /// <returns>LicenseCertificate[].</returns>
        /// <exception cref="PandoraException">
        /// Public DSA Key used to verify certificates is null,
        /// no certificates were found
        /// or the certificates path is not valid.
        /// </exception>
        private LicenseCertificate[] LoadCertificates()
        {
            // Forces creation of the shared key on first load. If it is null, loading stops with
            // an error before any file is read.
            if (Dsa.Value == null)
            {
                this._log.Error("Public DSA Key used to verify certificates is null");
                throw new PandoraException(GetString("Certificates.Error"));
            }

            IEnumerable<LicenseCertificate> certs;
            // A missing folder, or a folder with no "*.certificate" files, throws instead of
            // returning an empty list.
            if (Directory.Exists(CertificatesPath.Value))
            {
                var cert = Directory.GetFiles(CertificatesPath.Value, "*.certificate");

                if (cert.Length == 0)
                {
                    throw new PandoraException(GetString("Certificates.NotFound", CertificatesPath.Value));
                }

                // Deferred: files are not read until ToArray below, so signature checks and
                // parsing happen there.
                certs = cert.Select(this.GetCertificate).Where(item => item != null);
            }
            else
            {
                throw new PandoraException(GetString("Certificates.PathInvalid", CertificatesPath.Value));
            }

            var certificates = certs.ToArray();
            // Goes through the counts cache when one exists, so a reload can reuse counts cached
            // earlier unless ClearCache removed them too.
            var managedObjects = GetManagedObjects();
            // Order matters: CheckExceededLimit sets IsActive, which CheckDuplicated reads.
            CheckExceededLimit(certificates, managedObjects);
            CheckDuplicated(certificates);
            return certificates;
        }

        /// <summary>
        /// Loads the certificate.
        /// </summary>
        /// <param name="certificateData">The certificate data.</param>
        /// <returns>LicenseCertificate.</returns>
        /// <exception cref="CertificateInvalidException">
        /// Unable to read the certificate end date.
        /// </exception>
        private static LicenseCertificate LoadCertificate(string certificateData)
        {
            var product = new LicenseCertificate();

            // Null or empty data, such as after a failed read, gives an empty certificate with no
            // message.
            if (string.IsNullOrEmpty(certificateData))
            {
                return product;
            }

            var xmlDocument = new XmlDocument();
            // Malformed XML throws here and is not caught in this method.
            xmlDocument.LoadXml(certificateData);

            var creationDateStr = string.Empty;
            var validUntilStr = string.Empty;
            var endDateStr = string.Empty;
            var licensingMethod = string.Empty;
            var computerCountStr = string.Empty;

            var sbError = new StringBuilder();

            try
            {
                // Every path except customer name and end date is required. A missing node throws
                // on .Value, the catch records one InvalidXml message, and fields after the
                // failing one stay empty, which adds further count, method or creation-date
                // messages below. Id is lowercased, so lookups must lowercase as well.
                product.Id = xmlDocument.SelectSingleNode("/authorization/@id").Value.ToLower();
                product.LicenseKey = xmlDocument.SelectSingleNode("/authorization/credentials/@key").Value;
                product.UniqueInstallationId = xmlDocument.SelectSingleNode("/authorization/credentials/@uiid").Value;
                product.Product = xmlDocument.SelectSingleNode("/authorization/product/@name").Value;
                product.Option = xmlDocument.SelectSingleNode("/authorization/product/options/option/@name").Value;
                var xmlNode = xmlDocument.SelectSingleNode("/authorization/customer/@name");
                // Customer name is optional and URL-decoded, so "A%20B" becomes "A B".
                product.CustomerName = xmlNode != null ? WebUtility.UrlDecode(xmlNode.Value) : string.Empty;
                creationDateStr = xmlDocument.SelectSingleNode("/authorization/@createdDate").Value;
                validUntilStr = xmlDocument.SelectSingleNode("/authorization/@validUntil").Value;
                endDateStr = xmlDocument.SelectSingleNode("/authorization/@endDate")?.Value;
                licensingMethod = xmlDocument.SelectSingleNode("/authorization/product/options/option/@licensingMethod").Value;
                computerCountStr = xmlDocument.SelectSingleNode("/authorization/product/options/option/@licenseCount").Value;
            }
            catch
            {
                sbError.Append(GetString("Certificate.InvalidXml"));
            }

            int computerCount;
            // A non-numeric or empty licenseCount leaves Count at its default and adds a message.
            if (int.TryParse(computerCountStr, out computerCount))
            {
                product.Count = computerCount;
            }
            else
            {
                sbError.Append(GetString("Certificate.InvalidCount"));
            }

            LicensingMethod licensingMethodEnum;
            // Case-insensitive parse into LicensingMethod. The numeric value is stored, and 5 is
            // shown as assets while any other value is shown as users.
            if (Enum.TryParse(licensingMethod, true, out licensingMethodEnum))
            {
                product.Method = (int)licensingMethodEnum;
                product.MethodDisplay = product.Method == 5 ? GetString("LicensingType.Assets") : GetString("LicensingType.Users");
            }
            else
            {
                sbError.Append(GetString("Certificate.InvalidMethod", licensingMethodEnum));
            }

            // An empty validUntil, for example after an XML failure, skips both date checks and
            // leaves ValidUntil unset.
            if (validUntilStr.Length != 0)
            {
                try
                {
                    product.ValidUntil = ConvertToDateTime(validUntilStr);
                    // For a ValidUntil at midnight, the certificate is still accepted on that day.
                    // On the next day, today >= ValidUntil + 1 day holds and sets bit 4.
                    if (DateTime.Now.Date >= product.ValidUntil?.AddDays(1))
                    {
                        product.Invalid |= 4;
                        sbError.Append(GetString("Certificate.Expired"));
                    }

                    // Within the 28 days up to ValidUntil, bit 16 is set: ValidUntil 10 days ahead
                    // qualifies, 30 days ahead does not. This and the expired check cannot both be
                    // true.
                    if (DateTime.Now.Date < product.ValidUntil && DateTime.Now.Date.AddDays(28) >= product.ValidUntil)
                    {
                        product.Invalid |= 16;
                        sbError.Append(GetString("Certificate.ExpiredInSoon"));
                    }
                }
                catch
                {
                    sbError.Append(GetString("Certificate.InvalidValidUntil"));
                }
            }

            try
            {
                // Unlike the other fields, a malformed end date aborts parsing with
                // CertificateInvalidException. GetCertificate then logs it and keeps an empty
                // certificate.
                product.EndDate = string.IsNullOrEmpty(endDateStr) ? (DateTime?)null : ConvertToDateTime(endDateStr);
            }
            catch (Exception ex)
            {
                throw new CertificateInvalidException(GetString("Certificate.InvalidEndDate"), ex);
            }

            try
            {
                product.CreationDate = ConvertToDateTime(creationDateStr);
            }
            catch
            {
                sbError.Append(GetString("Certificate.InvalidCreationDate", licensingMethodEnum));
            }

            // An empty uiid means the certificate is not bound. Otherwise it must equal this
            // installation's key, or a binding message is added without setting an Invalid bit.
            if (!string.IsNullOrEmpty(product.UniqueInstallationId) &&
                product.UniqueInstallationId != UniqueID.GetIdentificationKey())
            {
                sbError.Append(GetString("Certificate.Binding"));
            }

            if (sbError.Length > 0)
            {
                // All problems found are joined into Message; only some of them also set Invalid
                // bits above.
                product.Message = sbError.ToString();
            }

            return product;
        }

        #endregion
    }
}
