/*
 * Feeds the requirement preview chart with one category each for expired, invalid, unreleased and
 * used licences and for model, pool and restriction mismatches. Each category pairs a count with
 * the list of IDs it covers, so both the size and the members can be shown.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The preview chart of licence requirements.
    /// </summary>
    public class LicenseRequirementPreviewChartInfo
    {
        public int ExpiredLicenses { get; set; }
        public List<Guid> ExpiredLicensesIds { get; set; }
        public int InvalidLicenses { get; set; }
        public List<Guid> InvalidLicensesIds { get; set; }
        public int LicenseModelMismatch { get; set; }
        public List<Guid> LicenseModelMismatchIds { get; set; }
        public int LicensePoolMismatch { get; set; }
        public List<Guid> LicensePoolMismatchIds { get; set; }
        public int RestrictionMismatch { get; set; }
        public List<Guid> RestrictionMismatchIds { get; set; }
        public int UnreleasedLicenses { get; set; }
        public List<Guid> UnreleasedLicensesIds { get; set; }
        public int UsedLicenses { get; set; }
        public List<Guid> UsedLicensesIds { get; set; }
    }
}
