/*
 * Names where licences go: a target owner, a licence pool, whether base licences move too, a mode
 * given as text, and a child-to-parent licence mapping keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Where licences are transferred to.
    /// </summary>
    public class TransferLicenseInfo
    {
        public LicenseTargetOwner Target { get; set; }
        public Guid LicensePool { get; set; }
        public bool TransferBaseLicenses { get; set; }
        public string TransferLicensesMode { get; set; }
        public Dictionary<Guid, Guid> LicensesChildToParentMapping { get; set; }
    }
}
