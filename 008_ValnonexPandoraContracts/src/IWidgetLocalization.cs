using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Global and local widget localization strings.
    /// </summary>
    public interface IWidgetLocalization
    {
        /// <summary>
        /// With fullMatch false, partial keyword matches are returned.
        /// </summary>
        LocalizationString[] FindGlobal(string keyword, bool fullMatch = false);
        /// <summary>
        /// Loads all global strings for one culture id.
        /// </summary>
        LocalizationStringFull[] LoadGlobal(int lcid);

        /// <summary>
        /// local widget localizations
        /// </summary>
        /// <param name="objectId">This is the object Id of the root widget</param>
        /// <param name="lcid">Culture info id, e.g.: 1031, 1033etc. If lcid is 0, it is default language at the server machine.</param>
        /// <returns></returns>
        LocalizationStringFull[] LoadLocal(Guid objectId, int lcid);
        /// <summary>
        /// Loads local strings without choosing a culture.
        /// </summary>
        LocalizationStringFull[] LoadLocal(Guid objectId);
        Guid CreateGlobal(LocalizationString loc);
        /// <summary>
        /// Template and widget instance ids are optional when a string is created.
        /// </summary>
        void CreateLocalizationString(LocalizationStringFull loc, Guid? templateId, Guid? widgetInstanceId);
        bool DeleteGlobal(Guid key);
        void UpdateString(LocalizationStringFull loc);
        object GetFrontendLocalizationJson();
        JObject GetLoginLocalization();
        /// <summary>
        /// Overload that takes a given set of local strings.
        /// </summary>
        object GetFrontendLocalizationJson(IEnumerable<LocalizationStringFull> localStrings);
        LocalizationStringFull GetLocalizationString(string key);
        Guid GetLocalizationStringPreviewWidget(string key);
        /// <summary>
        /// With culture null, a default culture is used.
        /// </summary>
        string GetLocalString(Guid id, CultureInfo culture = null);
        /// <summary>
        /// Applies localization changes to the cache.
        /// </summary>
        void UpdateCache(Changes<LocalizationString> updatedLocalizations);
    }
}
