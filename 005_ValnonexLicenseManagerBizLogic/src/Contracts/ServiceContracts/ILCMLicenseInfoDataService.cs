using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Licence data for the UI.
    /// </summary>
    public interface ILCMLicenseInfoDataService
    {
    }
}
