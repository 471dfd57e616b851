// Stand-in for the application platform: the legacy licence-management engine's demand service (Oracle inventory).
using talnerex.SPS.Licensing;

namespace talnerex.LicenseManager.BizLogic.Services
{
    public class LicenseDemandService
    {
        /// <summary>The Oracle certificate is a licence: the licensing stand-in refuses it.</summary>
        public bool IsOracleCertificateValid() => Provider.Instance.IsLicensed("Oracle");

        public void ProcessOracleInventory() => EngineCalls.Record("LicenseDemandService.ProcessOracleInventory");
    }
}
