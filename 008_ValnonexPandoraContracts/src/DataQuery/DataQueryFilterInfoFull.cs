/*
 * Adds the query filter text, navigation and parent-filter flags, and description to the filter
 * info view.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryFilterInfoFull:DataQueryFilterInfo
    {
        public string QueryFilter { get; set; }
        public bool ShowInNavigation { get; set; }
        public bool ConsiderParentFilters { get; set; }
        public string Description { get; set; }   
    }
}
