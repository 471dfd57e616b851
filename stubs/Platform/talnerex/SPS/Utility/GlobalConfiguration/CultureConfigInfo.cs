// Stand-in for the application platform: the culture section of the global configuration.
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Globalization;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    /// <summary>
    /// Languages as LCID lists in the settings ConsoleCultures, SupportedCultures, MailCultures and
    /// PortalCultures (default "9,7": English, German); the defaults are the first of each.
    /// </summary>
    public class CultureConfigInfo : ConfigurationSection
    {
        public IEnumerable<LanguageInfo> SupportedLanguages { get; private set; }
        public IEnumerable<LanguageInfo> ConsoleSupportLanguages { get; private set; }
        public IEnumerable<LanguageInfo> MailSupportedLanguages { get; private set; }
        public IEnumerable<LanguageInfo> PortalSupportLanguages { get; private set; }
        public LanguageInfo DefaultCulture { get; private set; }
        public LanguageInfo DefaultMailLanguage { get; private set; }
        public LanguageInfo DefaultPortalLanguage { get; private set; }
        public string AutoTranslateEngine { get; private set; }
        public string AutoTranslateService { get; private set; }
        public bool AutoTranslateEnabled { get; private set; }
        public bool AutoCorrectEnabled { get; private set; }

        public override void Reload()
        {
            SupportedLanguages = Languages("SupportedCultures");
            ConsoleSupportLanguages = Languages("ConsoleCultures");
            MailSupportedLanguages = Languages("MailCultures");
            PortalSupportLanguages = Languages("PortalCultures");
            DefaultCulture = SupportedLanguages.FirstOrDefault();
            DefaultMailLanguage = MailSupportedLanguages.FirstOrDefault();
            DefaultPortalLanguage = PortalSupportLanguages.FirstOrDefault();
            AutoTranslateEngine = Text("AutoTranslateEngine", string.Empty);
            AutoTranslateService = Text("AutoTranslateService", string.Empty);
            AutoTranslateEnabled = Flag("AutoTranslateEnabled");
            AutoCorrectEnabled = Flag("AutoCorrectEnabled");
        }

        private static List<LanguageInfo> Languages(string key)
        {
            return Text(key, "9,7").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(text => int.Parse(text.Trim()))
                .Select(lcid => new LanguageInfo
                {
                    // a language object's id; the LCID fills its first four bytes so it is stable across runs
                    ID = new System.Guid(lcid, 0, 0, new byte[8]),
                    LCID = lcid,
                    Name = System.Globalization.CultureInfo.GetCultureInfo(lcid).EnglishName,
                    Title = System.Globalization.CultureInfo.GetCultureInfo(lcid).NativeName,
                    FlagImagePath = "flags/" + System.Globalization.CultureInfo.GetCultureInfo(lcid).TwoLetterISOLanguageName + ".png"
                })
                .ToList();
        }
    }
}
