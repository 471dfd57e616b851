using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Localization strings (PDRLocalizationStringClass) as translation items.</summary>
    public interface ILocalizationStringRepository
    {
        /// <summary>Every string with its translations, and the widgets that use the template it belongs to.</summary>
        IEnumerable<LocalizationItem> GetAllStringsAndTranslations();
    }
}
