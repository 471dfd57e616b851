/*
 * Holds the translations for one record. RecordId is left out of JSON, so Translations is the only
 * property this class serializes.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemBase
    {
        [JsonIgnore]
        public Guid RecordId { get; set; }
        public LocalizationStringValue[] Translations { get; set; }
    }
}
