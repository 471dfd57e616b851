/*
 * Collects the connection strings of related databases under Key values, starting from the
 * production connection string. Get keeps one static SortedList. The first call, or a call with
 * reload true, rebuilds the list by reading configuration rows from the production database and
 * mapping their names to Key through _keyIndex. Every other call returns the cached list and
 * ignores its argument.
 */
using System;
using System.Collections.Generic;


namespace Valnonex.CUSTUtility.Core
{
    using Data;


    public class ValnonexConnections
    {
        private static SortedList<ValnonexConnections.Key, string> _result;
        /// <summary>
        /// A blank production string leaves an empty list, which is still cached. Failed queries
        /// are skipped without error, so their entries are simply absent from the result.
        /// </summary>
        public static SortedList<ValnonexConnections.Key, string> Get(string productionConnectString, bool reload = false)
        {
            if (_result == null || reload)
            {
                _result = new SortedList<ValnonexConnections.Key, string>();

                if (!string.IsNullOrWhiteSpace(productionConnectString))
                {
                    _result[Key.Production] = productionConnectString;

                    // Requests only the configuration keys listed in _keyIndex.
                    var command = "SELECT [Key],[Value] FROM [PDRDwpConfigurationClass] WHERE [Key] IN (" + Strings.JoinQuoted(",", "'", _keyIndex.Keys) + ")";
                    var resultSql = DataLayerUtils.LoadRemoteSqlTable(productionConnectString, 50, command);
                    if (resultSql.Ok)
                    {
                        foreach (System.Data.DataRow row in resultSql.Data.Rows)
                        {
                            string pdrKey = row.GetString("Key");
                            // Rows whose key is not in _keyIndex are ignored; the lookup is
                            // case-insensitive.
                            if (_keyIndex.TryGetValue(pdrKey, out ValnonexConnections.Key key)) _result[key] = row.GetString("Value");
                        }
                    }

                    // Runs after the first query, so a non-blank value found here replaces any
                    // MplLogging value from it; with several rows, the last non-blank one wins.
                    command = @"SELECT v.[Value] FROM [MPLProjectSettingsCustomValue] AS v INNER JOIN [MPLProjectSettings] AS s ON s.[Expression-ObjectID] = v.[Expression-ObjectID] WHERE s.[Namespace] = 'M42.MPL.DbLogging' AND v.[Key] = 'ArchiverConnectString'";
                    resultSql = DataLayerUtils.LoadRemoteSqlTable(productionConnectString, 50, command);
                    if (resultSql.Ok)
                    {
                        foreach (System.Data.DataRow row in resultSql.Data.Rows)
                        {
                            string mplConnect = row.GetString("Value");
                            if (!string.IsNullOrWhiteSpace(mplConnect)) _result[ValnonexConnections.Key.MplLogging] = mplConnect;
                        }
                    }
                }
            }
            return _result;
        }


        /// <summary>
        /// Maps configuration key names to Key, case-insensitively. Production has no entry because
        /// its value comes from the argument.
        /// </summary>
        private static SortedList<string, ValnonexConnections.Key> _keyIndex = new SortedList<string, ValnonexConnections.Key>(StringComparer.OrdinalIgnoreCase)
        {
            { "talnerex.SPS.History-databaseConnectString", Key.History },
            { "talnerex.SPS.DatabaseFileStorage-connectionString", Key.Storage },
            { "talnerex.SPS.PerformanceMonitor-dataStorageConnectString", Key.PerformanceMonitor },
            { "Valnonex.ServiceLayer-workerMonitoringConnectionString", Key.Monitoring },
            { "Valnonex.ServiceLayer-workerPersistenceConnectionString", Key.Persistence },
            { "talnerex.DataWarehouse-databaseConnectionString", Key.Warehouse },
            { "talnerex.DataWarehouse-cubeConnectionString", Key.WarehouseCube },
            { "talnerex.SPS.Connector.SPS25-databaseConnectString", Key.Sps25 },
            { "M42.MPL.DbLogging-ArchiverConnectString", Key.MplLogging },
        };

        /// <summary>
        /// The result list is sorted by the order of these values, so Production comes first.
        /// </summary>
        public enum Key
        {
            Production,
            History,
            Storage,
            PerformanceMonitor,
            Monitoring,
            Persistence,
            Warehouse,
            WarehouseCube,
            Sps25,
            MplLogging,
        }
    }
}
