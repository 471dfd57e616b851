using System.Linq;
using Microsoft.AspNet.OData.Query;

namespace Valnonex.UEMConsole.Common.Services
{
    /// <summary>
    /// Applies OData query options ($filter, $orderby, $skip, $top) to items held in memory.
    /// </summary>
    public static class ODataService
    {
        public static IQueryable<T> Filter<T>(this IQueryable<T> items, ODataQueryOptions queryOptions)
        {
            if (queryOptions == null) return items;
            return queryOptions.ApplyTo(items).Cast<T>();
        }
    }
}
