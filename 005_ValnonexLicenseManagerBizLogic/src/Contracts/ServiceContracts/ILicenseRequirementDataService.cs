using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Licence requirement data for the UI.
    /// </summary>
    public interface ILicenseRequirementDataService
    {
    }
}
