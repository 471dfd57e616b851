using System.IO;
using talnerex.SPS.Config;
using talnerex.SPS.DataLayer;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// DataLayer Util Methods
    /// </summary>
    public static partial class DataLayerUtils
    {
        /// <summary>
        /// Holds the connection-specific settings shared by the whole process. Each property
        /// prefers the stored connection and falls back to the central configuration provider only
        /// when no suitable connection is set.
        /// </summary>
        public static class Configuration
        {
            /// <summary>
            /// Static, so one SetConnection call affects every caller in the app domain until it is
            /// replaced. While this stays null, every property reads from the configuration
            /// provider.
            /// </summary>
            private static DataLayerConnection _dataLayerConnection;


            /// <summary>
            /// Passing null clears the stored connection and returns all properties to the
            /// configuration provider. The latest call wins, and nothing guards concurrent writes.
            /// </summary>
            public static void SetConnection(DataLayerConnection connection)
            {
                _dataLayerConnection = connection;
            }


            /// <summary>
            /// ApplicationBasePath from SpecificProvider with fallback on Configuration Provider
            /// </summary>
            public static string ApplicationBasePath =>
                _dataLayerConnection is SvDataLayerConnection
                    ? ((SvDataLayerConnection)_dataLayerConnection).LocalInstallationPath
                    : Provider.Instance.ApplicationBasePath;


            /// <summary>
            /// ApplicationBinPath from SpecificProvider with fallback on Configuration Provider
            /// </summary>
            public static string ApplicationBinPath =>
                _dataLayerConnection is SvDataLayerConnection
                    ? ((SvDataLayerConnection)_dataLayerConnection).LocalBinPath
                    : Path.Combine(Provider.Instance.ApplicationBasePath, "bin");


            /// <summary>
            /// DatabaseConnectionString from SpecificProvider with fallback on Configuration Provider
            /// </summary>
            public static string DatabaseConnectionString =>
                (string)(_dataLayerConnection?.Production ?? (ConnectionString) Provider.Settings["talnerex.SPS.DataLayer-databaseConnectString"]);


            /// <summary>
            /// DatabaseConnector with fallback on Configuration Provider
            /// </summary>
            public static string DatabaseConnector => 
                _dataLayerConnection?.ProductionConnector ?? 
                Provider.Settings["talnerex.SPS.DataLayer-databaseConnector"];


            /// <summary>
            /// FileStorageConnectionString from SpecificProvider with fallback on Configuration Provider
            /// </summary>
            public static string FileStorageConnectionString =>
                (string)(_dataLayerConnection?.Storage ?? (ConnectionString)Provider.Settings["talnerex.SPS.DatabaseFileStorage-connectionString"]);


            /// <summary>
            /// HistoryConnectionString from SpecificProvider with fallback on Configuration Provider
            /// </summary>
            public static string HistoryConnectionString =>
                (string)(_dataLayerConnection?.Archive ?? (ConnectionString) Provider.Settings["talnerex.SPS.History-databaseConnectString"]);


            /// <summary>
            ///  HistoryConnector with fallback on Configuration Provider
            /// </summary>
            public static string HistoryConnector => _dataLayerConnection?.HistoryConnector ?? Provider.Settings["talnerex.SPS.History-databaseConnector"];
        }
    }
}
