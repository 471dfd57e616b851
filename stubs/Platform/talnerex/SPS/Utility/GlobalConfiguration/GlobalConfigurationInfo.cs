// Stand-in for the application platform: the general section of the global configuration.
using System;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class GlobalConfigurationInfo : ConfigurationSection
    {
        public CultureConfigInfo CultureConfiguration { get; private set; }
        public bool IsDeveloperMode { get; private set; }
        public string LicensedFor { get; private set; }
        public string DefaultWindowTitle { get; private set; }
        public bool ForceNewLookForEveryone { get; private set; }
        public bool DisableHamletSearch { get; private set; }
        public bool HideTicketCreationFromGlobalSearch { get; private set; }
        public bool HideOptionAllFromGlobalSearch { get; private set; }
        public CurrencyInfo DefaultCurrency { get; private set; }
        public string ExtraOrigins { get; private set; }
        public bool GlobalSearchOnlyByDisplayString { get; private set; }
        public string AlternativeBrowserPath { get; private set; }
        public Guid DefaultReportSubscriptionEmailDescriptor { get; private set; }
        public int SubscriptionsPerDayLimit { get; private set; }
        public Guid PortalApplication { get; private set; }
        public bool EnableProductTours { get; private set; }
        public bool UserDataAllowedInProductTours { get; private set; }
        /// <summary>The ticket types (pickup values, a comma separated literal list) allowed in MS Teams.</summary>
        public string MSTeamsAllowedTicketTypes { get; private set; }
        /// <summary>The dialog users edit their profile in (null: none).</summary>
        public Guid? ProfileDialogId { get; private set; }
        /// <summary>The most words a search condition is built from.</summary>
        public int MaxWordsPerCondition { get; private set; }
        /// <summary>Users other than administrators may only use filters with parameters.</summary>
        public bool AllowParameterizedFiltersOnly { get; private set; }

        public override void Reload()
        {
            CultureConfiguration = new CultureConfigInfo();
            IsDeveloperMode = Flag("DeveloperMode");
            LicensedFor = Text("LicensedFor", string.Empty);
            MSTeamsAllowedTicketTypes = Text("MSTeamsAllowedTicketTypes", "NULL");
            DefaultWindowTitle = Text("DefaultWindowTitle", string.Empty);
            ForceNewLookForEveryone = Flag("ForceNewLookForEveryone");
            DisableHamletSearch = Flag("DisableHamletSearch");
            HideTicketCreationFromGlobalSearch = Flag("HideTicketCreationFromGlobalSearch");
            HideOptionAllFromGlobalSearch = Flag("HideOptionAllFromGlobalSearch");
            DefaultCurrency = new CurrencyInfo { CurrencyCode = Text("DefaultCurrencyCode", "EUR") };
            ExtraOrigins = Text("ExtraOrigins", string.Empty);
            GlobalSearchOnlyByDisplayString = Flag("GlobalSearchOnlyByDisplayString");
            AlternativeBrowserPath = Text("AlternativeBrowserPath", string.Empty);
            DefaultReportSubscriptionEmailDescriptor = Id("DefaultReportSubscriptionEmailDescriptor");
            SubscriptionsPerDayLimit = Number("SubscriptionsPerDayLimit", 10);
            PortalApplication = Id("PortalApplication");
            EnableProductTours = Flag("EnableProductTours");
            UserDataAllowedInProductTours = Flag("UserDataAllowedInProductTours");
            ProfileDialogId = Id("ProfileDialogId") is var profileDialog && profileDialog != Guid.Empty ? profileDialog : (Guid?)null;
            MaxWordsPerCondition = Number("MaxWordsPerCondition", 5);
            AllowParameterizedFiltersOnly = Flag("AllowParameterizedFiltersOnly");
        }
    }
}
