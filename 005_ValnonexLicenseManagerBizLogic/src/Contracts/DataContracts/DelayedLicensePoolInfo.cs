using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The licence pool a licence moves to later.
    /// </summary>
    public class DelayedLicensePoolInfo
    {
        public int Availability { get; set; }
    }
}
