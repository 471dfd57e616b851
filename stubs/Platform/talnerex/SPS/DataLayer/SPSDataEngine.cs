// Stand-in for the application platform: the data engine of the server process.
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// The process-wide engine. It runs on the in-process database the platform seeded; initializing
    /// records the connection it was given (the stand-in opens no other database).
    /// </summary>
    public class SPSDataEngine
    {
        private static readonly SPSDataEngine Current = new SPSDataEngine();

        public static SPSDataEngine Instance() => Current;

        /// <summary>True once the platform started (the database is open) or the engine was initialized.</summary>
        /// <summary>A protected (read-only) engine deletes nothing: the DataEngineProtected setting.</summary>
        public bool IsProtected => string.Equals(Stubs.StubSettings.Get("DataEngineProtected"), "true", System.StringComparison.OrdinalIgnoreCase);

        public bool IsInitialized => _initialized || Stubs.Data.SqlDb.Version > 0;

        private bool _initialized;

        public string ConnectString { get; private set; }
        public string Connector { get; private set; }

        public void Initialize(string connectString, string connector) => Init(connectString, connector);

        public void InitializeWithoutUpdate(string connectString, string connector) => Init(connectString, connector);

        public void InitializeWithoutHistoryInstaller(string connectString, string connector) => Init(connectString, connector);

        private void Init(string connectString, string connector)
        {
            ConnectString = connectString;
            Connector = connector;
            _initialized = true;
        }

        /// <summary>The editable schema, built from the schema the engine reads now.</summary>
        public SchemaBuilder GetSchemaBuilder() => new SchemaBuilder();

        /// <summary>The cultures (LCIDs) whose localized schema texts are loaded.</summary>
        public int[] LoadedCultures { get; private set; } = new int[0];

        /// <summary>Loads the localized schema texts of these cultures (the stand-in keeps the list).</summary>
        public void LoadCultures(int[] lcids) => LoadedCultures = lcids ?? new int[0];

        /// <summary>When each user's cached security data was last refreshed.</summary>
        public System.Collections.Generic.Dictionary<System.Guid, System.DateTime> SecurityUserCacheRefreshed { get; } = new System.Collections.Generic.Dictionary<System.Guid, System.DateTime>();

        /// <summary>Drops the cached security data (roles, rights) of a user.</summary>
        public void SecurityUserCacheRefresh(System.Guid userId) => SecurityUserCacheRefreshed[userId] = System.DateTime.UtcNow;
    }
}
