// Stand-in for the application platform: general settings of the global configuration.
using System;

namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class GeneralSettings
    {
        public string DefaultWindowTitle { get; set; }
        public bool ForceNewLookForEveryone { get; set; }
        public bool DisableHamletSearch { get; set; }
        public bool HideTicketCreationFromGlobalSearch { get; set; }
        public bool HideOptionAllFromGlobalSearch { get; set; }
        public string DefaultCurrencyCode { get; set; }
        public string ExtraOrigins { get; set; }
        public bool GlobalSearchOnlyByDisplayString { get; set; }
        public string AlternativeBrowserPath { get; set; }
        public Guid DefaultReportSubscriptionEmailDescriptor { get; set; }
        public int SubscriptionsPerDayLimit { get; set; }
        public Guid PortalApplication { get; set; }
        public bool EnableProductTours { get; set; }
        public bool UserDataAllowedInProductTours { get; set; }
    }
}
