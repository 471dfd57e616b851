/*
 * Localizes a stand-alone localization string stored under a fixed class name and attribute name.
 * Its context and data type depend on whether the string is bound to an object and on FrontendKey.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemString : LocalizationItem
    {
        public static readonly string DataClassName = "PDRLocalizationStringClass";
        public static readonly string DataAttributeName = "Value";

        /// <summary>
        /// Null for strings whose ObjectId is Guid.Empty; otherwise the fixed template type name.
        /// </summary>
        public string DataTypeName
        {
            get
            {
                return this.ObjectId == Guid.Empty
                    ? null
                    : "PDRContentWidgetTemplateType";
            }
        }

        [JsonIgnore]
        public string FrontendKey { get; set; } = null;

        /// <summary>
        /// A non-empty FrontendKey wins and gives Frontend: followed by the key. Otherwise an
        /// ObjectId of Guid.Empty gives Global, and any other id gives Local.
        /// </summary>
        protected override string GetLocalizationItemContext()
        {
            return String.IsNullOrEmpty(FrontendKey) ? ObjectId == Guid.Empty ? "Global" : "Local" : "Frontend: " + FrontendKey;
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
            return LocalizationItemType.LocalizationString;
        }

        /// <summary>
        /// The item id is RecordId followed by _PDRLocalizationStringClass_Value.
        /// </summary>
        protected override string GetItemId()
        {
            return string.Format("{0}_{1}_Value", RecordId, DataClassName);
        }
    }

}
