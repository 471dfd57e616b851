/*
 * Holds where licences go: the owner IDs, their availability, their inheritance flags and a
 * quantity. A second set of settings covers the delayed pool, with its own inheritance flags and
 * optional validity dates.
 */
using System;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Where licences are used: organisational unit, location and cost centre, with the delayed
    /// licence pool they move to.
    /// </summary>
    public class LicenseTargetOwner
    {
        public LicenseTargetOwner()
        {
        }

        /// <summary>
        /// Sets only the three owner IDs; every other member keeps its default, so Availability
        /// starts as NotReleased.
        /// </summary>
        public LicenseTargetOwner(Guid orgUnit, Guid location, Guid costCenter)
        {
            OrgUnit = orgUnit;
            Location = location;
            CostCenter = costCenter;
        }

        public Guid OrgUnit { get; set; }
        public Guid Location { get; set; }
        public Guid CostCenter { get; set; }
        public LicenseAvailabilityState Availability { get; set; }
        public bool AllowInheritanceByLocation { get; set; }
        public bool AllowInheritanceByOrgUnit { get; set; }
        public Guid DelayedLicensePool { get; set; }
        public DateTime? DelayedUsageValidFrom { get; set; }
        public DateTime? DelayedUsageValidUntil { get; set; }
        public bool DelayedAllowInheritanceByLocation { get; set; }
        public bool DelayedAllowInheritanceByOrgUnit { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Created together with the object and without a setter, so callers change its override
        /// flags in place.
        /// </summary>
        public LicenseOwnerOverrides Owner { get; } = new LicenseOwnerOverrides();
    }
}
