using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence of an upgrade hierarchy with the assignment that links it.
    /// </summary>
    public class LicenseUpdateInfo
    {
        public Guid AssigmentId { get; set; }
        public LicenseUpdateLicense License { get; set; } = new LicenseUpdateLicense();
        public LicenseUpdateInfoCollection Items { get; set; } = new LicenseUpdateInfoCollection();
    }
}
