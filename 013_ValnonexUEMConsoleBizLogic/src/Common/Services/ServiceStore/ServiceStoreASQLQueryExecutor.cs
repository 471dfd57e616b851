/*
 * Runs a query container's base class, column clause, where clause and row mapping through the
 * platform's data provider.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.UEMConsole.Common.Services.ServiceStore
{
    /// <summary>
    /// Runs a query container against the platform's data provider.
    /// </summary>
    public static class ServiceStoreASQLQueryExecutor
    {
        public static IEnumerable<T> Execute<T>(ServiceStoreASQLQueryContainer<T> container)
        {
            // The provider is resolved from the container factory on each call.
            var dbProvider = ContainerFactory.Resolver.Get<IDbProvider>();
            // ToList reads every row before returning, and a null WhereClause is passed as an
            // empty string.
            return dbProvider.GetData(container.BaseClass, container.ColumnClause, container.WhereClause ?? string.Empty, container.Map).ToList();
        }
    }
}
