/*
 * Localizes the value of a data attribute. The context reads Data : class : attribute, and the
 * item id joins RecordId, class and attribute with underscores, for example the record id followed
 * by _Person_Email. The three names are left out of JSON.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemGenericData : LocalizationItem
    {
        [JsonIgnore]
        public string DataClassName { get; set; }

        [JsonIgnore]
        public string DataTypeName { get; set; }

        [JsonIgnore]
        public string DataAttributeName { get; set; }

        protected override string GetLocalizationItemContext()
        {
            return "Data : " + DataClassName + " : " + DataAttributeName;
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
            return LocalizationItemType.Data;
        }

        protected override string GetItemId()
        {
            return string.Format("{0}_{1}_{2}", RecordId, DataClassName, DataAttributeName);
        }
    }
}
