using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The end of maintenance of licences.
    /// </summary>
    public class EndOfMaintenanceLicenseInfo
    {
    }
}
