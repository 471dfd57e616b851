/*
 * Identifies a localization resource by its type and key.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationResourceDescriptor
    {
        public LocalizationResourceType Type { get; set; }
        public string Key { get; set; }
    }
}
