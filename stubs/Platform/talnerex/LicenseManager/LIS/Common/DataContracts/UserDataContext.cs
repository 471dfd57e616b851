// Stand-in for the application platform: the catalogue (LIS) exchange: which user data a package carries.
using System;

namespace talnerex.LicenseManager.LIS.Common.DataContracts
{
    public class UserDataContext
    {
        public string SessionId { get; set; }
        public Guid Id { get; set; }
        public bool SendFingerptints { get; set; }
        public bool SendLicenses { get; set; }
        public bool SendClassifiedData { get; set; }
    }
}
