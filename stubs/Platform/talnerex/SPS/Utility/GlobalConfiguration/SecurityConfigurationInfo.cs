// Stand-in for the application platform: sign-in security settings of the global configuration.
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class SecurityConfigurationInfo : ConfigurationSection
    {
        public int AdditionalLoginDelay { get; private set; }
        public bool SecurityAutoUnlockAccountsOn { get; private set; }
        public int UnlockAccountAutomatically { get; private set; }
        public bool SecurityLockAccountsOn { get; private set; }
        public bool CaptchaEnabled { get; private set; }
        public int LockAccountAttempts { get; private set; }
        public int LoginTrackingRetentionDays { get; private set; }
        public bool TrackUserLogins { get; private set; }
        public string AuthenticationRedirectUriSuffix { get; private set; }

        public override void Reload()
        {
            AdditionalLoginDelay = Number("AdditionalLoginDelay");
            SecurityAutoUnlockAccountsOn = Flag("SecurityAutoUnlockAccountsOn");
            UnlockAccountAutomatically = Number("UnlockAccountAutomatically", 30);
            SecurityLockAccountsOn = Flag("SecurityLockAccountsOn");
            CaptchaEnabled = Flag("CaptchaEnabled");
            LockAccountAttempts = Number("LockAccountAttempts", 5);
            LoginTrackingRetentionDays = Number("LoginTrackingRetentionDays", 30);
            TrackUserLogins = Flag("TrackUserLogins");
            AuthenticationRedirectUriSuffix = Text("AuthenticationRedirectUriSuffix", string.Empty);
        }
    }
}
