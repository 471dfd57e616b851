/*
 * Exposes the global configuration sections to the service repository as plain settings objects.
 * Every getter reads the GlobalConfigurationProvider singleton at call time and builds a new
 * object, so a caller holds a snapshot that does not change after a reload. Each Reload method
 * refreshes the matching provider section, and the next get sees the new values. Culture lists are
 * reduced to arrays of distinct LCIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Extensions;
using Valnonex.Contracts.Platform.Globalization;
using Valnonex.ServiceRepository.Contracts.Settings;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class GlobalConfiguration : IGlobalConfiguration
    {
        /// <inheritdoc />
        public IEnumerable<LanguageInfo> SupportedLanguages
        {
            // Passes the provider's language list through as it is. The Cultures properties below
            // turn language lists into LCID numbers instead.
            get { return Cultures.SupportedLanguages; }
        }

        /// <summary>
        /// Goes through the singleton on every access instead of caching, so culture reads made
        /// after ReloadCultureConfiguration see the reloaded section.
        /// </summary>
        private static CultureConfigInfo Cultures
        {
            get { return GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration; }
        }

        /// <summary>
        /// Projects each language to its LCID and drops repeated numbers, so two entries for the
        /// same culture count once. An empty input gives an empty array.
        /// </summary>
        private static int[] GetDistinctLcid(IEnumerable<LanguageInfo> languages)
        {
            return languages.Select(c => c.Language.LCID).Distinct().ToArray();
        }

        /// <inheritdoc />
        public int[] SupportedCultures
        {
            // Union merges the mail and portal languages, and the LCID step removes any overlap.
            // For example, mail 1031 and 1033 with portal 1033 and 1036 yields 1031, 1033, 1036.
            get { return GetDistinctLcid(Cultures.MailSupportedLanguages.Union(Cultures.PortalSupportLanguages)); }
        }

        /// <inheritdoc />
        public int[] ConsoleSupportedCultures
        {
            get { return GetDistinctLcid(Cultures.ConsoleSupportLanguages); }
        }

        /// <inheritdoc />
        public int[] MailSupportedCultures
        {
            get { return GetDistinctLcid(Cultures.MailSupportedLanguages); }
        }

        /// <inheritdoc />
        public int[] PortalSupportedCultures
        {
            get { return GetDistinctLcid(Cultures.PortalSupportLanguages); }
        }

        /// <inheritdoc />
        public LanguageInfo DefaultLanguage
        {
            get { return Cultures.DefaultCulture; }
        }

        /// <inheritdoc />
        public int MailDefaultCulture
        {
            // Returns the LCID number of the default mail language, not the LanguageInfo itself.
            get { return Cultures.DefaultMailLanguage.Language.LCID; }
        }

        /// <inheritdoc />
        public CultureSettings Culture
        {
            get
            {
                // A new CultureSettings is built on every read and carries only the four
                // auto-translate and auto-correct switches.
                return new CultureSettings
                {
                    AutoTranslateEngine = Cultures.AutoTranslateEngine,
                    AutoTranslateService = Cultures.AutoTranslateService,
                    AutoTranslateEnabled = Cultures.AutoTranslateEnabled,
                    AutoCorrectEnabled = Cultures.AutoCorrectEnabled
                };
            }
        }

        /// <inheritdoc />
        public void ReloadCultureConfiguration()
        {
            // Reloads the culture section. Since Cultures reads through the singleton each time,
            // every culture property above picks up the change on its next read.
            Cultures.Reload();
        }

        /// <inheritdoc />
        public IDictionary<string, string> FrontendSettings
        {
            get
            {
                // ToDictionary throws on a repeated key, so the entries are first reduced to one
                // per key.
                return GlobalConfigurationProvider.Instance.FrontEndConfiguration.Configurations
                    .DistinctBy(c => c.Key)
                    .ToDictionary(s => s.Key, s => s.Value);
            }
        }

        /// <inheritdoc />
        public void ReloadFrontendSettings()
        {
            // The frontend settings are rebuilt into a new dictionary on each get, so reloading
            // here is all that later reads need.
            GlobalConfigurationProvider.Instance.FrontEndConfiguration.Reload();
        }

        /// <inheritdoc />
        public SecuritySettings Security
        {
            get
            {
                var config = GlobalConfigurationProvider.Instance.SecurityConfiguration;

                // Units differ by field: AdditionalLoginDelay is taken as milliseconds and
                // UnlockAccountAutomatically as minutes. Values of 500 and 30 therefore become
                // half a second and half an hour.
                return new SecuritySettings
                {
                    AdditionalLoginDelay = TimeSpan.FromMilliseconds(config.AdditionalLoginDelay),
                    AutoUnlockAccount = config.SecurityAutoUnlockAccountsOn,
                    AutoUnlockAccountPeriod = TimeSpan.FromMinutes(config.UnlockAccountAutomatically),
                    EnableAccountLocking = config.SecurityLockAccountsOn,
                    EnableCaptcha = config.CaptchaEnabled,
                    LockAccountAttempts = config.LockAccountAttempts,
                    LoginTrackingRetentionDays = config.LoginTrackingRetentionDays,
                    TrackUserLogins = config.TrackUserLogins,
                    AuthenticationRedirectUriSuffix = config.AuthenticationRedirectUriSuffix
                };
            }
        }

        /// <inheritdoc />
        public void ReloadSecuritySettings()
        {
            // Affects only later reads of Security. SecuritySettings objects already handed out
            // keep their old values.
            GlobalConfigurationProvider.Instance.SecurityConfiguration.Reload();
        }

        /// <inheritdoc />
        public M42AccountSettings M42Account
        {
            get
            {
                var config = GlobalConfigurationProvider.Instance.M42AccountsConfiguration;

                // Copies the single sign-on fields of the accounts section into a new object on
                // each read.
                return new M42AccountSettings
                {
                    EnableSso = config.SsoEnabled,
                    SsoClientId = config.SsoClientId,
                    SsoScope = config.SsoScope,
                    SsoClientSecret = config.SsoClientSecret
                };
            }
        }

        /// <inheritdoc />
        public void ReloadM42AccountSettings()
        {
            GlobalConfigurationProvider.Instance.M42AccountsConfiguration.Reload();
        }

        /// <inheritdoc />
        public GeneralSettings General
        {
            get
            {
                var config = GlobalConfigurationProvider.Instance.GlobalConfiguration;
                // DefaultCurrencyCode stays null when no default currency is configured, because
                // of the null-conditional access.
                return new GeneralSettings
                {
                    DefaultWindowTitle = config.DefaultWindowTitle,
                    ForceNewLookForEveryone = config.ForceNewLookForEveryone,
                    DisableHamletSearch = config.DisableHamletSearch,
                    HideTicketCreationFromGlobalSearch = config.HideTicketCreationFromGlobalSearch,
                    HideOptionAllFromGlobalSearch = config.HideOptionAllFromGlobalSearch,
                    DefaultCurrencyCode = config.DefaultCurrency?.CurrencyCode,
                    ExtraOrigins = config.ExtraOrigins,
                    GlobalSearchOnlyByDisplayString = config.GlobalSearchOnlyByDisplayString,
                    AlternativeBrowserPath = config.AlternativeBrowserPath,
                    DefaultReportSubscriptionEmailDescriptor = config.DefaultReportSubscriptionEmailDescriptor,
                    SubscriptionsPerDayLimit = config.SubscriptionsPerDayLimit,
                    PortalApplication = config.PortalApplication,
                    EnableProductTours = config.EnableProductTours,
                    UserDataAllowedInProductTours = config.UserDataAllowedInProductTours
                };
            }
        }

        /// <inheritdoc />
        public void ReloadGeneralSettings()
        {
            GlobalConfigurationProvider.Instance.GlobalConfiguration.Reload();
        }

        /// <summary>
        /// Refreshes the section that WorkflowEngineSettings reads, so the next get returns the new
        /// URL, token and limits.
        /// </summary>
        public void ReloadWorkflowEngineSettings()
        {
            GlobalConfigurationProvider.Instance.WorkflowEngineConfiguration.Reload();
        }

        /// <inheritdoc />
        public WorkflowEngineSettings WorkflowEngineSettings
        {
            get
            {
                var workflowEngineConfig = GlobalConfigurationProvider.Instance.WorkflowEngineConfiguration;

                // The monitoring level is converted by a numeric cast between two enum types, so
                // both types must keep the same underlying values.
                return new WorkflowEngineSettings
                {
                    AppServerUrl = workflowEngineConfig.AppServerUrl,
                    AppServerToken = workflowEngineConfig.AppServerToken,
                    AppServerTokenUserId = workflowEngineConfig.AppServerTokenUserId,
                    WorkflowMonitoringLevel = (Valnonex.Workflows.Contracts.Monitoring.WorkflowMonitoringLevel)workflowEngineConfig.WorkflowMonitoringLevel,
                    ActivityLoopLimit = workflowEngineConfig.ActivityLoopLimit,
                    MonitoringMaxVariableSize = workflowEngineConfig.MonitoringMaxVariableSize
                };
            }
        }

        /// <summary>
        /// Read straight from the provider's service desk section on each access, with the six
        /// flags copied unchanged.
        /// </summary>
        public ServiceDeskConfiguration ServiceDeskConfiguration
        {
            get
            {
                var config = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

                return new ServiceDeskConfiguration
                {
                    RemoveNewInformationReceivedFlagWhenAcceptForAllUsers = config.RemoveNewInformationReceivedFlagWhenAcceptForAllUsers,
                    RemoveNewInformationReceivedFlagWhenEditingForAllUsers = config.RemoveNewInformationReceivedFlagWhenEditingForAllUsers,
                    RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers = config.RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers,
                    RemoveNewInformationReceivedFlagWhenOpeningPreview = config.RemoveNewInformationReceivedFlagWhenOpeningPreview,
                    UseFtsInServiceDesk = config.UseFtsInServiceDesk,
                    UseFtsInSsp = config.UseFtsInSsp
                };
            }
        }
    }
}
