// Stand-in for the application platform: a statement run on a connection of its own.
namespace Valnonex.Contracts.Common.Data
{
    public static class DirectDataProviderExtensions
    {
        /// <summary>Runs a statement in a transaction of its own; returns the rows changed.</summary>
        public static int ExecuteQuery(this IDirectDataProvider provider, string sql, int commandTimeout = 30)
        {
            int count = 0;
            provider.ExecuteInTransaction(new System.Action<System.Data.Common.DbConnection, System.Data.Common.DbTransaction>[]
            {
                (connection, transaction) => count = provider.ExecuteQuery(sql, connection, transaction, commandTimeout),
            });
            return count;
        }
    }
}
