/*
 * Picks a named attribute's translation for the current thread's culture, trying parent cultures
 * next and then a fixed entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Valnonex.Common.Extensions;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.BizLogic
{
    /// <summary>
    ///   Localizable base service.
    /// </summary>
    public abstract class BaseLocalizableService
    {
        public static string GetLocalizedAttribute(IEnumerable<LocalizationDataAttribute> localization, string attributeName)
        {
            // Attribute names match case-insensitively, and the first match is used.
            LocalizationDataAttribute loc = localization.FirstOrDefault(loc => string.Equals(loc.AttributeName, attributeName, StringComparison.OrdinalIgnoreCase));

            // Duplicate Lcids keep their first value; a missing attribute or missing translations
            // leaves this null, so the method returns null.
            Dictionary<int, string> translationDict = loc?.Translations
               ?.ToList()
               ?.DistinctBy(t => t.Lcid)
               .ToDictionary(t => t.Lcid, t => t.Value);

            if (translationDict is null)
                return null;

            // translation lookup
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            List<CultureInfo> cultures = new List<CultureInfo>();
            // Gathers cultures up to, but not including, the invariant one: de-AT gives de-AT,
            // then de.
            while (currentCulture.LCID != CultureInfo.InvariantCulture.LCID)
            {
                cultures.Add(currentCulture);
                currentCulture = currentCulture.Parent;
            }

            // The most specific culture with a translation wins; otherwise the entry with Lcid 9
            // is used, which may also be null.
            string translation = cultures.Select(c =>  translationDict.TryGetValue(c.LCID, out var value) ? value : null)
               .FirstOrDefault(v => v is not null)
             ?? Array.Find(loc.Translations, l => l.Lcid == 9)?.Value;

            return translation;
        }
    }
}
