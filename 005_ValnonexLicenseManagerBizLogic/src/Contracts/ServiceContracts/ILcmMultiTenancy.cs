using System;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// Licence management tenancy of organisational units.
    /// </summary>
    public interface ILcmMultiTenancy
    {
        void Enable(Guid[] tenants);

        void Disable(Guid[] tenants);
    }
}
