/*
 * Runs SQL on the shared SqlDb connection. ExecuteInTransaction serializes callers on
 * SqlDb.SyncRoot and gives each action the same connection and transaction. ExecuteQuery and
 * BulkCopy take a connection and transaction from their caller, so they join whatever transaction
 * that caller opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Stubs.Data;
using Valnonex.Contracts.Common.Data;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    /// <summary>
    /// Runs SQL directly on the platform's database connection.
    /// </summary>
    public class DirectDataProvider : IDirectDataProvider
    {
        public void ExecuteInTransaction(IEnumerable<Action<DbConnection, DbTransaction>> actions)
        {
            // Holding SyncRoot for the whole batch keeps other holders of the lock off the
            // connection until the commit.
            lock (SqlDb.SyncRoot)
            {
                using (var transaction = SqlDb.Connection.BeginTransaction())
                {
                    foreach (var action in actions)
                    {
                        action(SqlDb.Connection, transaction);
                    }
                    // This is reached only if no action threw; otherwise the using block disposes
                    // the uncommitted transaction. An empty sequence commits an empty transaction.
                    transaction.Commit();
                }
            }
        }

        public int ExecuteQuery(string sql, DbConnection connection, DbTransaction transaction, int commandTimeout = 30)
        {
            using (var command = connection.CreateCommand())
            {
                // The SQL passes through SqlDb.Rewrite before it runs. CommandTimeout is in
                // seconds, 30 by default.
                command.CommandText = SqlDb.Rewrite(sql);
                command.Transaction = transaction;
                command.CommandTimeout = commandTimeout;
                // Returns the affected row count that ExecuteNonQuery reports.
                return command.ExecuteNonQuery();
            }
        }

        public void BulkCopy(DataTable table, DbConnection connection, DbTransaction transaction)
        {
            var columns = table.Columns.Cast<DataColumn>().ToList();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                // For a table T with columns A and B, this builds INSERT INTO [T] ([A], [B])
                // VALUES (@p0, @p1).
                command.CommandText = "INSERT INTO [" + table.TableName + "] (" + string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]")) + ") VALUES ("
                                      + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
                // ToList creates the parameters once, in column order, so parameters[i] matches
                // columns[i] and every row reuses them.
                var parameters = columns.Select((c, i) =>
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    command.Parameters.Add(parameter);
                    return parameter;
                }).ToList();
                foreach (DataRow row in table.Rows)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        parameters[i].Value = SqlDb.ToDb(row[columns[i]]);
                    }
                    // Runs one INSERT per row; a table with no rows executes nothing.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
