using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Fingerprint data for the UI.
    /// </summary>
    public interface IFingerprintDataService
    {
    }
}
