using System.Collections.Generic;
using Microsoft.AspNet.OData.Query;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;

namespace Valnonex.UEMConsole.Contracts.Services.Base
{
    /// <summary>
    /// A service whose OData query answers with an operation result instead of throwing.
    /// </summary>
    public interface IODataBaseServiceUnwarranted<T>
    {
        BaseOperationResult<IEnumerable<T>> Get(ODataQueryOptions queryOptions);
    }

    /// <summary>
    /// One page of items and the size of the whole matching set.
    /// </summary>
    public class QueryOptionsResponse<T>
    {
        public T[] Items { get; set; }

        public int Total { get; set; }
    }
}
