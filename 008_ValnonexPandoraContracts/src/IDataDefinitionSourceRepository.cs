/*
 * Loads entity data from a named table through a filter template and a descriptor, returning the
 * total count next to a result that may be paged.
 */
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;

namespace Valnonex.Pandora.Contracts
{
    public interface IDataDefinitionSourceRepository
    {
        MinimalEntity LoadMinimalEntity(string tableName, string filterTemplate, DataDescriptor descriptor, string orderBy, out int totalCount, int? page = null, int? pageSize = null, QueryFilterParameter[] filterParameters = null);
    }
}
