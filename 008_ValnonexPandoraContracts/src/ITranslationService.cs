/*
 * Manages translations: reading all items or one by id, updating an item, and reloading the cache.
 * It also serves language trees, locale lists and the list of data resources that can be
 * localized.
 */
using Valnonex.Pandora.Contracts.Internationalization;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface ITranslationService
    {
        LocalizationItem[] GetAllTranslations();
        void ReloadCache();
        LocalizationItem GetTranslationItemById(string id);
        bool UpdateLocalizationItem(string id, LocalizationItemBase item);
        List<LanguageNode> GetLanguagesTree();
        IEnumerable<LocalizableDataResource> GetLocalizableDataResourcesList(bool includedOnly = false);
        void SetGenericDataConfig(IEnumerable<LocalizableDataResource> classList);
        /// <summary>
        /// Takes the same input as SetGenericDataConfig but returns a string instead of applying
        /// the configuration.
        /// </summary>
        string CheckGenericDataConfig(IEnumerable<LocalizableDataResource> classList);
        IEnumerable<LocaleInfo> GetLocalesList(int? languageValue, bool? filterExisting = false, Guid? cultureGuid = null);
        /// <summary>
        /// Cultural information loader
        /// </summary>
        /// <param name="locale">Name of the language (en, en-GB)</param>
        /// <returns></returns>
        LocaleInfo GetLocaleInfo(string locale);
    }
}
