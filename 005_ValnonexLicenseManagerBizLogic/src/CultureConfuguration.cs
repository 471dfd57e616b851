/*
 * Exposes the installation's languages by reading the injected global configuration and turning
 * culture LCIDs into LanguageInfo records. The three properties and ReloadCultureConfiguration
 * pass straight through to the configuration. GetLanguages and GetAllLanguages each pick a set of
 * LCIDs and hand it to ToLanguages. ToLanguages resolves each LCID with CultureInfo, groups
 * cultures under a parent, and marks the first culture of each group and the default UI language.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Valnonex.Pandora.Contracts.Internationalization;
    using Valnonex.ServiceRepository.Contracts.Settings;
    using PlatformLanguageInfo = Valnonex.Contracts.Platform.Globalization.LanguageInfo;

    /// <summary>
    /// The languages of the installation as the global configuration holds them: the user interface
    /// cultures, the e-mail cultures and the default language.
    /// </summary>
    public class CultureConfuguration : ICultureConfuguration
    {
        private readonly IGlobalConfiguration _globalConfiguration;

        public CultureConfuguration(IGlobalConfiguration globalConfiguration)
        {
            _globalConfiguration = globalConfiguration;
        }

        public int[] SupportedCultures => _globalConfiguration.SupportedCultures;

        public IEnumerable<PlatformLanguageInfo> SupportedLanguages => _globalConfiguration.SupportedLanguages;

        public PlatformLanguageInfo DefaultLanguage => _globalConfiguration.DefaultLanguage;

        public LanguageInfo[] GetLanguages() => ToLanguages(SupportedCultures).ToArray();

        public void ReloadCultureConfiguration() => _globalConfiguration.ReloadCultureConfiguration();

        /// <summary>
        /// Chooses LCIDs by filter. Email takes only the mail cultures, and any other value takes
        /// the UI cultures. All then adds the mail cultures by set union, so an LCID found in both
        /// lists appears once. A null list yields an empty result.
        /// </summary>
        public List<LanguageInfo> GetAllLanguages(LanguageFilter languageFilter)
        {
            IEnumerable<int> cultures = languageFilter == LanguageFilter.Email
                ? _globalConfiguration.MailSupportedCultures
                : SupportedCultures;
            if (languageFilter == LanguageFilter.All)
                cultures = cultures.Union(_globalConfiguration.MailSupportedCultures ?? new int[0]);
            return ToLanguages(cultures).ToList();
        }

        /// <summary>
        /// Lazily yields one record per distinct LCID, in input order. The parent is the culture
        /// itself when it is neutral or its parent is invariant; otherwise it is the culture's
        /// parent. So en-US and en-GB both group under en, and only the first of them gets
        /// IsBaseLanguageInGroup, because HashSet.Add succeeds once per parent LCID.
        /// </summary>
        private IEnumerable<LanguageInfo> ToLanguages(IEnumerable<int> cultures)
        {
            int defaultLcid = DefaultLanguage?.LCID ?? 0;
            var groups = new HashSet<int>();
            foreach (int lcid in (cultures ?? new int[0]).Distinct())
            {
                var culture = CultureInfo.GetCultureInfo(lcid);
                var parent = culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture : culture.Parent;
                // Id falls back to Guid.Empty when no supported language has this LCID.
                yield return new LanguageInfo
                {
                    Id = SupportedLanguages?.FirstOrDefault(l => l.LCID == lcid)?.ID ?? Guid.Empty,
                    Code = culture.Name,
                    Title = culture.DisplayName,
                    TwoLetterCode = culture.TwoLetterISOLanguageName,
                    LCID = lcid,
                    ParentLCID = parent.LCID,
                    ParentTitle = parent.DisplayName,
                    IsRightToLeft = culture.TextInfo.IsRightToLeft,
                    IsBaseLanguageInGroup = groups.Add(parent.LCID),
                    IsDefaultUiLanguage = lcid == defaultLcid,
                };
            }
        }
    }
}
