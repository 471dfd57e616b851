using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Translations of class attributes (stored in the class's localization table "Class-CI").</summary>
    public interface IDataLocalizationRepository
    {
        /// <summary>
        /// The translations of the attributes, keyed by fragment ID (by object ID when useObjectId);
        /// only the given objects when objectIds is not empty.
        /// </summary>
        Dictionary<Guid, LocalizationDataAttribute[]> GetLocalization(string className, string[] attributes, Guid[] objectIds = null, bool? useObjectId = null);

        /// <summary>One localization item per fragment and attribute, built by the factory given (lcid: only that culture's translation).</summary>
        IEnumerable<LocalizationItem> GetLocalization(string className, string[] attributes, Guid[] objectIds, int? lcid, Func<LocalizationItem> constructLocalItemFunc);

        /// <summary>The classes with localizable attributes, without the excluded ones (only the white-listed when includedOnly).</summary>
        LocalizableDataResource[] GetLocalizableDataResourcesList(HashSet<string> excludedClasses, IEnumerable<string> whiteList, bool includedOnly);

        /// <summary>Writes the translations of one attribute of one fragment.</summary>
        void UpdateLocalization(string className, string attributeName, Guid recordId, LocalizationStringValue[] translations, Guid objectId, string dataTypeName);
    }
}
