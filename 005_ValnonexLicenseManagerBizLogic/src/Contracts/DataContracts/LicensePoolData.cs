using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The licences of a licence pool.
    /// </summary>
    public class LicensePoolData
    {
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidUntil { get; set; }
        public Guid LicensePool { get; set; }
        public int Availability { get; set; }
    }
}
