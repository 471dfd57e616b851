/*
 * Localizes a class display name: the context is the class name followed by : DisplayName, and the
 * item id is RecordId followed by _SchemaObjectClass_DisplayName. ClassName is left out of JSON,
 * and a null name gives a context of just : DisplayName.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemClassDisplayName: LocalizationItem
    {
        [JsonIgnore]
        public string ClassName { get; set; } = null;

        protected override string GetLocalizationItemContext()
        {
                return ClassName + " : DisplayName";
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
                return LocalizationItemType.DataDefinitionDisplayName;
        }

        protected override string GetItemId()
        {
            return string.Format("{0}_SchemaObjectClass_DisplayName", RecordId);
        }
    }
}
