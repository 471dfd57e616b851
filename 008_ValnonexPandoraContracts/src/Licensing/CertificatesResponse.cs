/*
 * Returns license certificates with a Total count and counts of managed users and assets; each
 * LicenseCertificate pairs raw values such as Count and Method with display strings.
 */
using System;

namespace Valnonex.Pandora.Contracts.Licensing
{
    public class CertificatesResponse
    {
        public LicenseCertificate[] Certificates { get; set; }

        public int Total { get; set; }

        public int ManagedUsers { get; set; }

        public int ManagedAssets { get; set; }
    }

    public sealed class LicenseCertificate
    {
        /// <summary>
        /// Built as Product, a space, then the customer in parentheses when CustomerName is not
        /// blank: "X" with "Acme" gives "X (Acme)", and a blank customer gives "X " with the
        /// trailing space kept.
        /// </summary>
        public string DisplayName => Product + " " + (string.IsNullOrWhiteSpace(CustomerName) ? "" : "(" + CustomerName + ")");
        public string Id { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? ValidUntil { get; set; }
        public DateTime? EndDate { get; set; }
        public string LicenseKey { get; set; }
        public string UniqueInstallationId { get; set; }
        public int Count { get; set; }
        public string CountDisplay { get; set; }
        public string Option { get; set; }
        public string Product { get; set; }
        public string CustomerName { get; set; }
        public int Method { get; set; }
        public string MethodDisplay { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public string Message { get; set; }
        public int Invalid { get; set; }
        public bool IsActive { get; set; }
    }
}
