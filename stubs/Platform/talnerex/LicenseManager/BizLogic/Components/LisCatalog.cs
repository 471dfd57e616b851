// Stand-in for the application platform: the legacy licence-management engine's software catalogue (LIS).
using System;
using System.Globalization;
using talnerex.SPS.Licensing;

namespace talnerex.LicenseManager.BizLogic.Components
{
    public class LisCatalog
    {
        public static LisCatalog Instance { get; } = new LisCatalog();

        /// <summary>The catalogue certificate is a licence: the licensing stand-in refuses it.</summary>
        public bool IsLisCertificateValid() => Provider.Instance.IsLicensed("LIS");

        /// <summary>No catalogue certificate is installed here.</summary>
        public string GetLisCertificateId() => null;

        /// <summary>The last catalogue update (setting LIS.LastUpdateDate), none when unset.</summary>
        public DateTime? GetLastUpdateDate()
            => DateTime.TryParse(Stubs.StubSettings.Get("LIS.LastUpdateDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime date) ? date : (DateTime?)null;

        public string GetCurrentProductVersion() => Stubs.StubSettings.Get("LIS.CurrentProductVersion");

        public string GetTargetProductVersion() => Stubs.StubSettings.Get("LIS.TargetProductVersion", GetCurrentProductVersion());

        /// <summary>The co-authoring certificate (sending classified data) is a licensed feature: the stand-in licensing refuses it.</summary>
        public bool IsLisCoAuthoringCertificateValid() => Provider.Instance.IsLicensed("LISCoAuthoring");

        /// <summary>The date of the last catalogue update, kept in the engine's storage (StorageHelper).</summary>
        public class LisUpdateStorageInfo
        {
            public const string StorageKey = "LisUpdateStorageInfo";

            public DateTime LisUpdateDate { get; set; }
        }
    }
}
