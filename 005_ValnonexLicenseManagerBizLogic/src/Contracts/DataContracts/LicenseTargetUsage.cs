/*
 * Holds a pool's usage period and its target owner settings. Usage starts as a fresh
 * LicenseTargetOwner, and the second constructor sets only the pool.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The usage of a licence by its targets.
    /// </summary>
    public class LicenseTargetUsage
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public LicenseTargetOwner Usage { get; set; } = new LicenseTargetOwner();

        public LicenseTargetUsage()
        {
        }

        public LicenseTargetUsage(Guid licensePool)
        {
            LicensePool = licensePool;
        }

        public Guid LicensePool { get; set; }
    }
}
