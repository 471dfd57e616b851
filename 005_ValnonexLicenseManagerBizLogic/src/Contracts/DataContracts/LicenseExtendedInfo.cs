/*
 * Groups a licence's entitlements by problem: invalid, needing confirmation, rejected, in another
 * pool or under another licence model. Each count sits beside a list of the IDs it covers, and
 * nothing here keeps the count and the list length in step.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence with its assignment state.
    /// </summary>
    public class LicenseExtendedInfo
    {
        public int EntitlementInvalid { get; set; }
        public List<Guid> EntitlementInvalidIds { get; set; }
        public int EntitlementNeedConfirmation { get; set; }
        public List<Guid> EntitlementNeedConfirmationIds { get; set; }
        public int EntitlementRejected { get; set; }
        public List<Guid> EntitlementRejectedIds { get; set; }
        public int EntitlementDifferentLicensePool { get; set; }
        public List<Guid> EntitlementDifferentLicensePoolIds { get; set; }
        public int EntitlementDifferentLicenseModel { get; set; }
        public List<Guid> EntitlementDifferentLicenseModelIds { get; set; }
    }
}
