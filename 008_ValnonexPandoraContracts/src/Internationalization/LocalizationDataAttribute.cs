/*
 * Pairs an attribute name with an array of translated string values, both freely settable.
 */
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationDataAttribute
    {
        public LocalizationStringValue[] Translations { get; set; }
        public string AttributeName { get; set; }
    }
}
