/*
 * Localizes an attribute's display name. The context reads ClassName.AttrName : DisplayName, for
 * example Person.Email : DisplayName, and the item id is RecordId followed by
 * _SchemaObjectAttribute_DisplayName. The three identifying properties are left out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemAttrDisplayName : LocalizationItem
    {
        [JsonIgnore]
        public string AttrName { get; set; } = null;

        [JsonIgnore]
        public Guid ClassId { get; set; } = Guid.Empty;

        [JsonIgnore]
        public string ClassName { get; set; } = null;

        protected override string GetLocalizationItemContext()
        {
            return ClassName + "." + AttrName + " : DisplayName";
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
            return LocalizationItemType.AttributeDisplayName;
        }

        protected override string GetItemId()
        {
            return string.Format("{0}_SchemaObjectAttribute_DisplayName", RecordId);
        }
    }
}
