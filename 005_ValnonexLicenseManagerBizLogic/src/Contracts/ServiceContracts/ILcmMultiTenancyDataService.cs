using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Tenancy of organisational units for the UI.
    /// </summary>
    public interface ILcmMultiTenancyDataService
    {
    }
}
