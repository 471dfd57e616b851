using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Oracle instance data for the UI.
    /// </summary>
    public interface ILCMOracleInstanceInfoDataService
    {
    }
}
