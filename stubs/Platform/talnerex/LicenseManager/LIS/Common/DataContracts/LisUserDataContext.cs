// Stand-in for the application platform: the catalogue (LIS) exchange: which user data an update session sends.
using System;

namespace talnerex.LicenseManager.LIS.Common.DataContracts
{
    public class LisUserDataContext
    {
        public Guid Id { get; set; }
        public bool SendLicenses { get; set; }
        public bool SendFingerptints { get; set; }
    }
}
