using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Localization importer.
    /// </summary>
    public interface ILocalizationImporter
    {
        /// <summary>
        /// Actually import new localization data from specified xml.
        /// </summary>
        /// <param name="translationService">Translation service.</param>
        /// <param name="localizationItemDiff">Text item diff.</param>
        /// <param name="originalTranslations">Localization item result containing current LocalizationItems</param>
        void ImportLocalizations(ITranslationService translationService, LocalizationItemDiff localizationItemDiff, LocalizationItemResult originalTranslations);
        /// <summary>
        /// Just show to user previrew of localization data to import.
        /// Doesn't change database.
        /// </summary>
        /// <param name="localizations">Localizations.</param>
        /// <param name="cultureLcid">Culture lcid.</param>
        /// <param name="localizationItemResult">Localization item result.</param>
        LocalizationItemDiff PreviewImportLocalizations(string[] localizations, int cultureLcid, LocalizationItemResult localizationItemResult);
    }
}
