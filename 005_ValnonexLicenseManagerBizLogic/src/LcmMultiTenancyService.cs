/*
 * Enable and Disable share one path: both hand their IDs to SetTenant with true or false, and
 * Activate leaves the tenant data refresh to the multi-tenancy manager.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using Valnonex.Contracts.Common.Services;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.LicenseManager.BizLogic.Components.MultiTenancy;
    using talnerex.SPS.DataLayer.Command;

    /// <summary>
    /// Makes organisational units licence-management tenants (IsTenant) or ends their tenancy; the
    /// overnight run brings the tenants' data up to date.
    /// </summary>
    public class LcmMultiTenancyService : ILcmMultiTenancy, IActivatable
    {
        public void Enable(Guid[] tenants) => SetTenant(tenants, true);

        public void Disable(Guid[] tenants) => SetTenant(tenants, false);

        public void Activate() => MultiTenancyManager.Instance.UpdateTenantData();

        private static void SetTenant(Guid[] tenants, bool isTenant)
        {
            // The flag is bound as @isTenant and selected as the IsTenant column; the IN condition
            // on the object ID limits the update to the given units.
            var command = new UpdateQueryCommand("SPSOrgUnitClassBase", "IsTenant", "@isTenant AS IsTenant", DataLayerHelper.BuildInCondition("[Expression-ObjectID]", tenants));
            command.AsqlParameters.Add("@isTenant", isTenant);
            DataLayerHelper.ExecuteCommand(command);
        }
    }
}
