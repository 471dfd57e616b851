// Stand-in for the application platform: the legacy licence-management engine's software catalogue (LIS).
using talnerex.SPS.Licensing;

namespace talnerex.LicenseManager.BizLogic.Components
{
    public class LisCatalog
    {
        public static LisCatalog Instance { get; } = new LisCatalog();

        /// <summary>The catalogue certificate is a licence: the licensing stand-in refuses it.</summary>
        public bool IsLisCertificateValid() => Provider.Instance.IsLicensed("LIS");
    }
}
