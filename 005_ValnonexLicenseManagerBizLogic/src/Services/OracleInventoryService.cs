/*
 * Runs Oracle inventory processing through a LicenseDemandService created with this object. When
 * the Oracle certificate check fails, the run is skipped and the skip is logged as info rather
 * than raised as an error.
 */
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Common;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.Security;
using talnerex.LicenseManager.BizLogic.Services;
using Valnonex.DataProcessing.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class OracleInventoryService : IOracleInventoryWorker
    {
        private readonly talnerex.LicenseManager.BizLogic.Services.LicenseDemandService _service = new talnerex.LicenseManager.BizLogic.Services.LicenseDemandService();

        public void ProcessOracleInventory()
        {
            if (!_service.IsOracleCertificateValid())
            {
                LogHelper.LogInfo("Unable to run activation. Oracle certificate is not installed.");
                return;
            }

            _service.ProcessOracleInventory();
        }
    }
}
