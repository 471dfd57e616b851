// Stand-in for the application platform: SQL sent to the database as written.
using System;
using System.Data;
using System.Data.Common;
using Stubs.Data;
using talnerex.SPS.DataLayer.Transaction;

namespace talnerex.SPS.DataLayer.Command
{
    /// <summary>Raw SQL (SQL Server forms rewritten minimally, see <see cref="SqlDb.Rewrite"/>).</summary>
    public class DirectDbCommand
    {
        public DirectDbCommand(string commandText)
        {
            CommandText = commandText;
            AsqlParameters = new AsqlParameterCollection();
        }

        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }
        public AsqlParameterCollection AsqlParameters { get; }

        /// <summary>Runs the statements; returns the number of rows changed.</summary>
        public int Execute() => SqlDb.Execute(CommandText, AsqlParameters);

        public DataSet FillDataSet() => SqlDb.QuerySet(CommandText, AsqlParameters);

        public static int ExecuteNonQuery(string commandText) => SqlDb.Execute(commandText, null);

        public static int ExecuteNonQuery(Action<DbCommand> configure) => SqlDb.Run(configure, c => c.ExecuteNonQuery());

        public static int ExecuteNonQuery(Action<DbCommand> configure, SPSTransaction transaction) => ExecuteNonQuery(configure);

        public static object ExecuteScalar(string commandText) => SqlDb.Scalar(commandText, null);

        public static object ExecuteScalar(Action<DbCommand> configure) => SqlDb.Run(configure, c => c.ExecuteScalar() ?? DBNull.Value);

        public static void FillDataSet(Action<DbCommand> configure, DataSet result)
            => SqlDb.Run(configure, c => { SqlDb.Fill(c, result); return 0; });

        public static void FillDataSet(Action<DbCommand> configure, DataSet result, SPSTransaction transaction)
            => FillDataSet(configure, result);

        public static void FillDataSet(Action<DbCommand> configure, DataSet result, SPSTransaction transaction, int startRecord, int maxRecords)
            => SqlDb.Run(configure, c => { SqlDb.Fill(c, result, startRecord, maxRecords); return 0; });
    }
}
