/*
 * A keyword search across several objects with a page size; LazyMode starts true unless set.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class GlobalSearchRequestInfo
    {
        public string Keyword { get; set; }
        public int PageSize { get; set; }
        public bool LazyMode { get; set; } = true;
        public GlobalSearchParameters[] ObjectsForSearch { get; set; }
    }
}
