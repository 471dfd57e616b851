/*
 * Global search switches plus searched types; Types is a public field, not a property.
 */
namespace Valnonex.Pandora.Contracts.Search
{
    public class SearchSettings
    {
        public bool UseHamlet { get; set; }
        public bool HideTicketCreationFromGlobalSearch { get; set; }
        public bool HideOptionAll { get; set; }
        public SearchedTypeInfo[] Types;
    }
}
