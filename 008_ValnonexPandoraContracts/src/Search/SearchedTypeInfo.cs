/*
 * Describes one searchable type by name, title and icon, and whether it starts active.
 */
namespace Valnonex.Pandora.Contracts.Search
{
    public class SearchedTypeInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public bool ActiveByDefault { get; set; }
    }
}
