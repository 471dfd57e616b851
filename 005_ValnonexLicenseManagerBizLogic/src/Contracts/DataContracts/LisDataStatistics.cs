/*
 * Holds a snapshot of the catalogue data: when it was last updated, one integer count for each
 * kind of catalogue entry, and a flag for whether premium data is installed.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Statistics of the catalogue (LIS) data.
    /// </summary>
    public class LisDataStatistics
    {
        /// <summary>
        /// This is a plain DateTime rather than a nullable one, so it holds default(DateTime) when
        /// nothing was set.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        public int FingerprintTemplatesCount { get; set; }
        public int FingerprintClassficationCount { get; set; }
        public int CatalogItemTemplatesCount { get; set; }
        public int SoftwareTemplatesCount { get; set; }
        public int PublishersCount { get; set; }
        public int LicenseModelsCount { get; set; }
        public int LicenseProgramTypesCount { get; set; }
        public int SoftwareDowngradesCount { get; set; }
        public int SoftwareSuitesCount { get; set; }
        public bool PremiumDataInstalled { get; set; }
    }
}
