/*
 * Declares culture configuration: supported culture ids as ints, the default and supported
 * languages, language lists, a filtered list and a reload. The properties use the fully qualified
 * platform LanguageInfo, while the methods use an unqualified LanguageInfo.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public interface ICultureConfuguration
    {
        int[] SupportedCultures { get; }
        IEnumerable<global::Valnonex.Contracts.Platform.Globalization.LanguageInfo> SupportedLanguages { get; }
        LanguageInfo[] GetLanguages();
        global::Valnonex.Contracts.Platform.Globalization.LanguageInfo DefaultLanguage { get; }
        void ReloadCultureConfiguration();
        List<LanguageInfo> GetAllLanguages(LanguageFilter languageFilter);
    }
}
