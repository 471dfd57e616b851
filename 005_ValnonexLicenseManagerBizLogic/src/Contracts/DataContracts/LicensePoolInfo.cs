/*
 * Describes a pool: its availability, its owner location, cost centre and OU, and whether location
 * and OU cover their full hierarchies. The validity dates are nullable, so either end can be left
 * unset.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence pool.
    /// </summary>
    public class LicensePoolInfo
    {
        public int Availability { get; set; }
        public Guid Location { get; set; }
        public Guid CostCenter { get; set; }
        public Guid OU { get; set; }
        public bool LocationFullHierarchy { get; set; }
        public bool OUFullHierarchy { get; set; }
        public DateTime? ValidUntil { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DelayedLicensePoolInfo DelayedPoolInfo { get; set; }
    }
}
