using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A base licence of a licence.
    /// </summary>
    public class BaseLicenseInfo
    {
        public int AvailableLicenseCount { get; set; }
        public BaseLicenseRelationInfo[] BaseLicenseRelations { get; set; }
        public bool LicenseAssociations { get; set; }
    }
}
