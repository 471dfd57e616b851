using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The licences of an upgrade hierarchy, in order.
    /// </summary>
    public class LicenseUpdateInfoCollection : List<LicenseUpdateInfo>
    {
    }
}
