// Stand-in for the application platform: the catalogue (LIS) exchange: what an update request asks for.
using System;

namespace talnerex.LicenseManager.LIS.Common.DataContracts
{
    public class LisUpdateRequestInfo
    {
        public DateTime? LastUpdateDate { get; set; }
        public string CertificateId { get; set; }
        public string CurrentProductVersion { get; set; }
        public string TargetProductVersion { get; set; }
    }
}
