/*
 * Localizes a configuration item type's display name: the context is SchemaTypeName followed by :
 * DisplayName, and the item id is RecordId followed by _SchemaObjectType_DisplayName.
 * SchemaTypeName is left out of JSON.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemTypeDisplayName : LocalizationItem
    {
        [JsonIgnore]
        public string SchemaTypeName { get; set; } = null;

        protected override string GetLocalizationItemContext()
        {
                return SchemaTypeName + " : DisplayName";
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
            return LocalizationItemType.ConfigurationItemDisplayName;
        }

        protected override string GetItemId()
        {
            return string.Format("{0}_SchemaObjectType_DisplayName", RecordId);
        }
    }
}
