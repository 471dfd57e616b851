// Stand-in for the application platform: where, order, paging and parameters of a data request.
namespace Valnonex.Persistence.Contracts
{
    public class QueryOptions
    {
        public string WhereExpression { get; set; }
        public Order[] OrderBy { get; set; }
        /// <summary>At most this many rows (0: all).</summary>
        public int Top { get; set; }
        public int Skip { get; set; }
        public FilterExpressionParameter[] Parameters { get; set; }
        public bool Unsecure { get; set; }
        public bool GetAllCultures { get; set; }
        public bool RemoveTypeIdHelperColumns { get; set; }
        public bool Distinct { get; set; }
    }
}
