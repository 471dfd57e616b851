using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Fingerprints to assign to or unassign from a software.
    /// </summary>
    public class AssignFingerprintsInfo
    {
        public Guid[] FingerprintIds { get; set; } = new Guid[0];
    }
}
