using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Display names of the schema's classes, attributes and types with their translations.</summary>
    public interface ISchemaLocalizationRepository
    {
        /// <summary>The display names of the classes and their attributes, without the black-listed classes (only the named ones when classNames is given).</summary>
        IEnumerable<LocalizationItem> GetClassesAndAttributesDisplayNames(HashSet<string> blackList, ICollection<string> classNames = null);

        IEnumerable<LocalizationItem> GetTypesDisplayNames();

        void UpdateClassDisplayName(LocalizationItemClassDisplayName item);

        void UpdateAttrDisplayName(LocalizationItemAttrDisplayName item);

        void UpdateTypeDisplayName(LocalizationItemTypeDisplayName item);
    }
}
