// Stand-in for the application platform: the records an external search produced and where it stopped in the index.
namespace Valnonex.Integration.Search.Contracts
{
    public class ExternalSearchResult<T>
    {
        public T[] Results { get; set; }

        /// <summary>Index of the last hit used (-1 when none).</summary>
        public int LastFoundItemIndex { get; set; } = -1;
    }
}
