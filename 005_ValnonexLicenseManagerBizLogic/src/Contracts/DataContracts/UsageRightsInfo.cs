using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The usage rights of a licence.
    /// </summary>
    public class UsageRightsInfo
    {
        public string DisplayValue { get; set; }
        public string Key { get; set; }
        public int Value { get; set; }
    }
}
