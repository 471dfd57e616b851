/*
 * Ties a stored report file to its report type; ManagedObjects counts users and assets.
 */
using System;

namespace Valnonex.Pandora.Contracts.Licensing
{
    public class LicenseUsageReport
    {
        public Guid FileId { get; set; }
        public LicenseReportType Type { get; set; }

        /// <summary>
        /// Builds a relative path that ends in FileId and adds an inline segment when inline is
        /// true.
        /// </summary>
        public string ToRelativeUri(bool inline = false)
        {
            return $"/m42services/api/fileStorage/{FileId}{(inline ? "/inline" : "")}";
        }
    }

    public class ManagedObjects
    {
        public int Users { get; set; }
        public int Assets { get; set; }
    }
}
