// Stand-in for the application platform: the service repository's view of the global configuration (implemented by part 001's GlobalConfiguration).
using System.Collections.Generic;
using Valnonex.Contracts.Platform.Globalization;

namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public interface IGlobalConfiguration
    {
        IEnumerable<LanguageInfo> SupportedLanguages { get; }
        int[] SupportedCultures { get; }
        int[] ConsoleSupportedCultures { get; }
        int[] MailSupportedCultures { get; }
        int[] PortalSupportedCultures { get; }
        LanguageInfo DefaultLanguage { get; }
        int MailDefaultCulture { get; }
        CultureSettings Culture { get; }
        void ReloadCultureConfiguration();
        IDictionary<string, string> FrontendSettings { get; }
        void ReloadFrontendSettings();
        SecuritySettings Security { get; }
        void ReloadSecuritySettings();
        M42AccountSettings M42Account { get; }
        void ReloadM42AccountSettings();
        GeneralSettings General { get; }
        void ReloadGeneralSettings();
        void ReloadWorkflowEngineSettings();
        WorkflowEngineSettings WorkflowEngineSettings { get; }
        ServiceDeskConfiguration ServiceDeskConfiguration { get; }
    }
}
