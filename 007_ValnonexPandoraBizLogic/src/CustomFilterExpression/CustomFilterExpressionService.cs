/*
 * Looks up stored custom filter expressions by Guid in a database table and caches each result per
 * Guid in a named collection cache, so repeated lookups of the same id can be served without a new
 * query. Both public lookups go through GetFilterEntityInternal, which owns the cache-or-load
 * step.
 */
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Contracts.CustomFilterExpression;
using Valnonex.Persistence.Contracts;
using System;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.CustomFilterExpression
{
    public class CustomFilterExpressionService : ICustomFilterExpressionService
    {        
        private const string FilterExpressionTableName = "PDRCustomFilterExpressions";

        private readonly IDbProvider _dbProvider;
        private readonly ICollectionCache<Guid, CustomFilterExpressionEntity> _filtersCache;

        public CustomFilterExpressionService(IDbProvider dbProvider, ICacheProvider cacheProvider)
        {
            _dbProvider = dbProvider;
            _filtersCache = cacheProvider.Create<Guid, CustomFilterExpressionEntity>("CustomFilterExpressionsCache");
        }

        /// <summary>
        /// An id that does not parse as a Guid, such as "abc", returns false before the cache or
        /// database is touched. A valid Guid with no matching row also returns false, with a null
        /// entity.
        /// </summary>
        public bool TryGetCustomFilterEntityById(string id, out CustomFilterExpressionEntity customFilterEntity)
        {
            customFilterEntity = null;

            if (!Guid.TryParse(id, out var parsedId))
            {
                return false;
            }

            customFilterEntity = GetFilterEntityInternal(parsedId);

            return customFilterEntity != null;
        }

        public string GetFilterExpression(Guid id)
        {
            // Returns null when no row exists for the id.
            return GetFilterEntityInternal(id)?.FilterExpression;
        }

        private CustomFilterExpressionEntity GetFilterEntityInternal(Guid id)
        {
            // The loader runs only when the cache has no entry for the id. It reads two columns,
            // maps column 0 to DataDefinition and column 1 to FilterExpression, and keeps only the
            // first matching row.
            return _filtersCache.AddOrGetExisting(id, () => _dbProvider
                .GetUnsecureData(
                    FilterExpressionTableName,
                    "DataDefinition, FilterExpression",
                    $"ID = '{id}'",
                    row => new CustomFilterExpressionEntity
                    {
                        DataDefinition = ConvertHelper.ParseString(row[0]),
                        FilterExpression = ConvertHelper.ParseString(row[1]),
                    })
                .FirstOrDefault());
        }
    }
}
