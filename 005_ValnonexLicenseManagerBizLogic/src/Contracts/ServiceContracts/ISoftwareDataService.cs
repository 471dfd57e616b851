using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Software data for the UI.
    /// </summary>
    public interface ISoftwareDataService
    {
    }
}
