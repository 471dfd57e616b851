// Stand-in for the application platform: security settings of the global configuration.
using System;

namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class SecuritySettings
    {
        public TimeSpan AdditionalLoginDelay { get; set; }
        public bool AutoUnlockAccount { get; set; }
        public TimeSpan AutoUnlockAccountPeriod { get; set; }
        public bool EnableAccountLocking { get; set; }
        public bool EnableCaptcha { get; set; }
        public int LockAccountAttempts { get; set; }
        public int LoginTrackingRetentionDays { get; set; }
        public bool TrackUserLogins { get; set; }
        public string AuthenticationRedirectUriSuffix { get; set; }
    }
}
