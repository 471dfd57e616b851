// Stand-in for the application platform: SQL run directly on the database connection, in one transaction.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Valnonex.Contracts.Common.Data
{
    public interface IDirectDataProvider
    {
        /// <summary>Runs the actions in order in one transaction: all are committed or none.</summary>
        void ExecuteInTransaction(IEnumerable<Action<DbConnection, DbTransaction>> actions);

        /// <summary>Runs a statement; returns the rows changed.</summary>
        int ExecuteQuery(string sql, DbConnection connection, DbTransaction transaction, int commandTimeout = 30);

        /// <summary>Inserts the rows of the table into the database table of the same name.</summary>
        void BulkCopy(DataTable table, DbConnection connection, DbTransaction transaction);
    }
}
