using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// How licences are provided (leased) to a usage.
    /// </summary>
    public class ProvideLicenseInfo
    {
        public bool ProvideComplete { get; set; }
        public LicenseTargetUsage Usage { get; set; }
    }
}
