/*
 * Holds the connection strings for a Valnonex server (production, storage, logging, archive) and
 * uses the production one to read server and schema versions, count objects and start the SPS data
 * engine. InitializeDatalayer is the main path. It calls GetActualVersion, which queries SQL
 * Server directly and caches a ServerProps, and compares that schema version with
 * GetExpectedVersion, read by reflection from the data-layer assembly. Only then does it
 * initialize SPSDataEngine and set the thread's principal and culture. GetProductVersion and
 * GetObjectsCount query through DataLayerUtils without passing a connection string, and
 * GetProductVersion also fills the installation date behind HasInstallationDate. Server properties
 * and the storage check are cached for the life of the instance, while the product version is
 * reloaded only on request.
 */
using Valnonex.Contracts.Common;
using Valnonex.StorageService.BizLogic;
using Valnonex.StorageService.Contracts.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;



namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Container for a SQL connection to a Valnonex server.
    /// </summary>
    public class DataLayerConnection
    {
        /// <summary>
        /// Storage is set from storageConnectString as given and ProductionIsStorage stays false,
        /// so Storage and Production remain independent values.
        /// </summary>
        public DataLayerConnection(string productionConnectString, string connector = "SQLServer", string storageConnectString = null, string loggingConnectString = null)
        {
            ProductionConnector = connector;
            Production = productionConnectString;
            Storage = storageConnectString;
            Logging = loggingConnectString;
        }

        /// <summary>
        /// With productionIsStorage true the storageConnectString argument is ignored, and because
        /// the flag is also set, the Storage getter returns Production from then on, even if
        /// Production is later replaced.
        /// </summary>
        public DataLayerConnection(string productionConnectString, string connector = "SQLServer", bool productionIsStorage = false, string storageConnectString = null, string loggingConnectString = null)
        {
            ProductionConnector = connector;
            Production = productionConnectString;
            ProductionIsStorage = productionIsStorage;
            Storage = productionIsStorage ? productionConnectString : storageConnectString;
            Logging = loggingConnectString;
        }

        /// <summary>
        /// Obsolete with error set to true, so any code still using it fails to compile; the same
        /// holds for every other obsolete member here.
        /// </summary>
        [Obsolete("Please use property ProductionConnector", true)]
        public string Connector { get => ProductionConnector; set => ProductionConnector = value; }

        public ConnectionString Production { get; set; }

        public ConnectionString Logging { get; set; }

        private ConnectionString _storage;
        /// <summary>
        /// While ProductionIsStorage is true the getter returns Production and ignores _storage; a
        /// value set meanwhile is kept in _storage and comes back once the flag is cleared.
        /// </summary>
        public ConnectionString Storage { get => _productionIsStorage ? Production : _storage; set => _storage = value; }
        public ConnectionString Archive { get; set; }

        [Obsolete("Please use property Production", true)]
        public string ProductionConnectString { get => (string)Production; set => Production = value; }

        private bool _productionIsStorage = false;
        public bool ProductionIsStorage { get => _productionIsStorage; set => _productionIsStorage = value; }

        [Obsolete("Please use property Storage", true)]
        public string StorageConnectString { get => _productionIsStorage ? Production : _storage; set => _storage = value; }

        [Obsolete("Please use property Archive", true)]
        public string HistoryConnectString { get; set; }

        [Obsolete("Please use property Logging", true)]
        public string LoggingConnectString { get => (string)Logging; set => Logging = value; }

        /// <summary>
        /// Reflects _productInstallation, which only the PLBAProductVersionClassBase branch of
        /// GetProductVersion assigns; before that call it is false.
        /// </summary>
        public bool HasInstallationDate => _productInstallation.HasValue;
        /// <summary>
        /// Without a loaded date it returns DateTime.MinValue passed through
        /// Extensions.ToSecureSqlDate instead of throwing.
        /// </summary>
        public DateTime InstallationDate => _productInstallation ?? global::Valnonex.CUSTUtility.Core.Extensions.ToSecureSqlDate(DateTime.MinValue);

        [Obsolete("Please use property Production.", true)]
        public string ConnectString => Production;

        /// <summary>
        /// Snapshot of SQL Server properties plus the schema and product versions, filled once by
        /// GetActualVersion.
        /// </summary>
        public class ServerProps
        {
            public Version ProductVersion, SchemaVersion, EsmVersion;
            public string ProductLevel, Edition, ServerName, MachineName, InstanceName;
            public int EngineEdition;
            public bool IsClustered;

            /// <summary>
            /// Both overloads format SchemaVersion only; it is built from two integers, so
            /// ToString(fieldCount) accepts 0 to 2 and throws ArgumentException for more.
            /// </summary>
            public override string ToString() => SchemaVersion.ToString();
            public string ToString(int fieldCount) => SchemaVersion.ToString(fieldCount);
        }

        private ServerProps _serverProps;
        private Version _productVersion;
        private DateTime? _productInstallation = null;
        private string _lastMessage;

        public string ProductionConnector { get; set; } = "SQLServer";
        public string HistoryConnector { get; set; } = "SQLServer";

        /// <summary>
        /// After the first success the cached ServerProps is returned without a query; a failure
        /// caches nothing, so the next call queries again.
        /// </summary>
        public GenericResult<ServerProps> GetActualVersion()
        {
            if (_serverProps != null) return new GenericResult<ServerProps>(_serverProps);

            var tab = new DataTable();
            // Uses its own SqlClient connection on Production rather than DataLayerUtils.
            using (var sc = new Microsoft.Data.SqlClient.SqlConnection(Production))
            {
                var cmd = sc.CreateCommand();

                // The LEFT JOIN ON 1=1 pairs the SchemaVersion row with any SchemaProductVersion
                // row, so an empty SchemaProductVersion still yields a row with a null EsmVersion,
                // while an empty SchemaVersion table yields no row at all.
                cmd.CommandText = @"SELECT TOP 1 s.[Main], s.[Minor], p.[Version] AS [EsmVersion],
 SERVERPROPERTY('ProductVersion') AS [ProductVersion],
 SERVERPROPERTY('ProductLevel') AS [ProductLevel],
 SERVERPROPERTY('Edition') AS [Edition],
 SERVERPROPERTY('ServerName') AS [ServerName],
 SERVERPROPERTY('MachineName') AS [MachineName],
 SERVERPROPERTY('InstanceName') AS [InstanceName],
 SERVERPROPERTY('EngineEdition') AS [EngineEdition],
 SERVERPROPERTY('IsClustered') AS [IsClustered]
 FROM SchemaVersion AS s
 LEFT JOIN SchemaProductVersion	AS p ON 1=1";

                try
                {
                    sc.Open();
                    // CloseConnection closes the connection once Load has drained the reader; the
                    // using block disposes it in any case.
                    tab.Load(cmd.ExecuteReader(CommandBehavior.CloseConnection));
                    // Returns from inside the loop on the first row. Example: Main 12 and Minor 3
                    // give SchemaVersion 12.3, and a ProductVersion such as 15.0.2000.5 parses
                    // into four components; a string Version cannot parse throws FormatException
                    // and lands in the catch.
                    foreach (var row in tab.Rows.Cast<DataRow>()) return new GenericResult<ServerProps>(_serverProps = new ServerProps
                    {
                        ProductVersion = new Version(row.GetString("ProductVersion", "1.0")),
                        ProductLevel = row.GetString("ProductLevel", null),
                        Edition = row.GetString("Edition", null),
                        ServerName = row.GetString("ServerName", null),
                        MachineName = row.GetString("MachineName", null),
                        InstanceName = row.GetString("InstanceName", null),
                        EngineEdition = row.GetInteger("EngineEdition", 0),
                        IsClustered = row.GetBool("IsClustered", false),

                        SchemaVersion = new Version((int)row.GetInteger("Main", 1), (int)row.GetInteger("Minor", 0)),
                        EsmVersion = new Version(row.GetString("EsmVersion", "11.0.2"))
                    });
                }
                catch (Exception ex)
                {
                    // ConnectionState.Closed is zero, so any other state is closed here before the
                    // error result is returned.
                    if (sc.State > ConnectionState.Closed) sc.Close();
                    return new GenericResult<ServerProps>(ex, "ProductVersion could not be accessed.");
                }
            }

            // Reached when the query returns no row, for example when the SchemaVersion table is
            // empty.
            return new GenericResult<ServerProps>(ok: false, data: null, message: "ProductVersion could not be accessed.");
        }

        public static readonly Version NoLegacyVersion = new Version(12, 0, 2);

        /// <summary>
        /// Reads the static fields MajorMax and MinorMax, of any visibility, from SchemaUpdater in
        /// the assembly that defines SPSClass and returns them as a two-part Version, e.g. 12 and 4
        /// give 12.4. Nothing is caught: a missing type or field gives NullReferenceException and a
        /// non-int value gives InvalidCastException, both reaching the caller.
        /// </summary>
        public static Version GetExpectedVersion()
        {
            var asm = Assembly.GetAssembly(typeof(SPSClass));
            var typ = asm.GetType("talnerex.SPS.DataLayer.Schema.Builder.SchemaUpdater");
            var fld = typ.GetField("MajorMax", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var maj = (int)fld.GetValue(null);
            fld = typ.GetField("MinorMax", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var min = (int)fld.GetValue(null);
            return new Version(maj, min);
        }

        /// <summary>
        /// Get product version as stored in database.
        /// </summary>
        public Version GetProductVersion()
            => GetProductVersion(false);

        /// <summary>
        /// Get product version as stored in database.
        /// </summary>
        public Version GetProductVersion(bool reload)
        {
            SqlResult res;
            // Queries when nothing is cached or reload is true; otherwise the cached value, which
            // may be null, is returned as is.
            if ((_productVersion == null) | reload)
            {
                // Prefers the newest PLBAProductVersionClassBase row by InstallationDate; when
                // that table is missing the IF selects nothing and no rows come back.
                res = DataLayerUtils.LoadSqlTable("IF EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'PLBAProductVersionClassBase') SELECT TOP 1 InstallationDate,VersionNumber FROM PLBAProductVersionClassBase ORDER BY InstallationDate DESC");
                if ((res.Data != null) && (res.Data.Rows.Count > 0))
                {
                    foreach (DataRow row in res.Data.Rows)
                    {
                        _productVersion = new Version(row.GetString("VersionNumber"));
                        // Only this branch sets the installation date, and the loop uses just the
                        // first row before breaking.
                        _productInstallation = row.GetNDateTime("InstallationDate");
                        break;
                    }
                }
                else
                {
                    // Fallback: the Version column of SchemaProductVersion, or a single NULL row
                    // when that table is absent.
                    res = DataLayerUtils.LoadSqlTable("IF EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'SchemaProductVersion') SELECT [Version] FROM SchemaProductVersion ELSE SELECT NULL AS [Version]");
                    if (res.Data != null)
                    {
                        // NULL rows are skipped, so with no usable row the cache becomes null; an
                        // installation date from an earlier load is left as it was.
                        _productVersion = (from DataRow row in res.Data.Rows where !row.IsNull("Version") select new Version(Convert.ToString(row["Version"], CultureInfo.InvariantCulture))).FirstOrDefault();
                    }
                }
            }
            return _productVersion;
        }

        /// <summary>
        /// Get total number of defined Objects on server.
        /// </summary>
        public int? GetObjectsCount()
        {
            var res = DataLayerUtils.LoadSqlTable("SELECT COUNT([ID]) AS [Count] FROM SPSCommonClassBase");
            // Null when the query fails; SingleResult is unboxed to int, matching the int that
            // COUNT returns.
            return res.Ok ? (int?)res.SingleResult : null;
        }

        /// <summary>
        /// Obsolete. Use InitializeDatalayer instead (lowercase L).
        /// </summary>
        [Obsolete("Please use method InitializeDatalayer() instead (mind the lowercase l).", true)]
        public SPSDataEngine InitializeDataLayer(SpsPrincipal principal, CultureInfo culture, Mode mode = Mode.WithoutHistoryInstaller)
            => InitializeDatalayer(principal, culture, mode).Data;

        /// <summary>
        /// Initializes the data layer, if a server could be connected.
        /// </summary>
        public GenericResult<SPSDataEngine> InitializeDatalayer(SpsPrincipal principal, CultureInfo culture, Mode mode = Mode.WithoutHistoryInstaller)
        {
            // The checks run in order, first a reachable server and then a schema not older than
            // the expected version. Either failure returns before SPSDataEngine is touched and
            // leaves a timestamped LastMessage.
            var actVer = GetActualVersion();
            if (!actVer.Ok)
            {
                _lastMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - DataLayer cannot initialize: {actVer.Message}";
                return new GenericResult<SPSDataEngine>(ok: false, data: null, message: _lastMessage);
            }
            var sProps = actVer.Data;
            // GetExpectedVersion sits outside the try, so a reflection failure propagates as an
            // exception rather than becoming a failed result.
            var expVer = GetExpectedVersion();
            // Versions compare component by component: expected 12.4 against schema 12.3 fails,
            // while an equal or newer schema such as 12.5 passes.
            if (expVer > sProps.SchemaVersion)
            {
                _lastMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - DataLayer cannot initialize: expected version ({expVer.ToString(2)}) is higher than database schema version ({sProps.ToString(2)}).";
                return new GenericResult<SPSDataEngine>(ok: false, data: null, message: _lastMessage);
            }

            try
            {
                var res = SPSDataEngine.Instance();
                // Standard calls Initialize and WithoutUpdate calls InitializeWithoutUpdate.
                // WithoutHistoryInstaller, the default mode, and any unlisted enum value fall
                // through to InitializeWithoutHistoryInstaller.
                switch (mode)
                {
                    case Mode.Standard:
                        res.Initialize(Production, ProductionConnector); break;
                    case Mode.WithoutUpdate:
                        res.InitializeWithoutUpdate(Production, ProductionConnector); break;
                    default:
                        res.InitializeWithoutHistoryInstaller(Production, ProductionConnector); break;
                }

                // Principal and cultures are set only after a successful initialization, and only
                // on the calling thread.
                Thread.CurrentPrincipal = principal;
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;

                return new GenericResult<SPSDataEngine>(res);
            }
            catch (Exception ex)
            {
                // Failures from the initializers arrive here and keep the exception message,
                // timestamped in local time like the other messages.
                _lastMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} - {ex.Message}";
                return new GenericResult<SPSDataEngine>(ex, _lastMessage);
            }
        }

        public string LastMessage { get => _lastMessage; }

        private bool? _hasStorage = null;
        /// <summary>
        /// Computed once per instance; later changes to Storage or ProductionIsStorage do not reset
        /// the cached answer.
        /// </summary>
        public bool HasStorage
        {
            get
            {
                if (_hasStorage == null)
                {
                    if (String.IsNullOrWhiteSpace(Storage)) _hasStorage = false;
                    // The answer is whether a COUNT over the Files table of the Storage database
                    // succeeds; the count itself is discarded.
                    var res = DataLayerUtils.LoadRemoteSqlTable(Storage, 30, "SELECT COUNT(*) AS [Result] FROM [Files]");
                    _hasStorage = res.Ok;
                }
                return (_hasStorage == true);
            }
        }

        /// <summary>
        /// Selects which SPSDataEngine initializer InitializeDatalayer calls.
        /// </summary>
        public enum Mode
        {
            Standard, WithoutUpdate, WithoutHistoryInstaller
        }

        /// <summary>
        /// One AD account with its owner; the owner Guid and gender are read with the nullable
        /// getters, so an account without an owner yields nulls there.
        /// </summary>
        public class UserAccount
        {
            public Guid ClassAdFragmentId;
            public Guid ClassBaseFragmentId;
            public Guid ObjectId;
            public string OwnerFirstName;
            public Guid? OwnerFragmentId;
            public int? OwnerGender;
            public string OwnerLastName;
            public string OwnerMailAddress;
            public Guid? OwnerObjectId;
        }

        public static GenericResult<UserAccount> LoadUserFromWindowsUserName(string windowsUserName)
        {
            UserAccount account = null;
            try
            {
                // Padding at the front turns a name without a domain into the user part: 'user1'
                // gives ['', 'user1'] and null gives ['', ''], which yields no conditions; with
                // more backslashes, as in 'a\b\c', only 'a' and 'b' are used.
                var parts = (windowsUserName ?? "").Split('\\').Select(a => (a ?? "").Trim()).ToList();
                while (parts.Count < 2) parts.Insert(0, "");
                var conds = new List<string>();
                // Single quotes are doubled for the filter literal, so a'b becomes a''b; the
                // account name may match NBAccountName or the AccountName of the base class.
                if (!String.IsNullOrWhiteSpace(parts[1])) conds.Add($"(NBAccountName='{parts[1].Replace("'", "''")}' OR T(SPSAccountClassBase).AccountName='{parts[1].Replace("'", "''")}')");
                // The domain may match NBDomainName, DomainName, or the DomainName or NT4Name of
                // the related Domain record.
                if (!String.IsNullOrWhiteSpace(parts[0])) conds.Add($"(NBDomainName='{parts[0].Replace("'", "''")}' OR DomainName='{parts[0].Replace("'", "''")}' OR Domain[DomainName='{parts[0].Replace("'", "''")}' OR NT4Name='{parts[0].Replace("'", "''")}'])");
                // With neither part present nothing is queried and a failure result is returned.
                if (conds.Count > 0)
                {
                    var tab = FragmentRequestBase.SimpleLoad(
                            SPSDataEngineSchemaReader.ClassGetIDFromName(nameof(SPSAccountClassAD)),
                            "[Expression-ObjectID] AS ObjectId,ID AS ClassAdFragmentId,T(SPSAccountClassBase).ID AS ClassBaseFragmentId,T(SPSAccountClassBase).Owner AS OwnerFragmentId,T(SPSAccountClassBase).Owner.[Expression-ObjectID] AS OwnerObjectId,T(SPSAccountClassBase).Owner.LastName AS OwnerLastName,T(SPSAccountClassBase).Owner.FirstName AS OwnerFirstName,T(SPSAccountClassBase).Owner.Gender AS OwnerGender,T(SPSAccountClassBase).Owner.MailAddress AS OwnerMailAddress",
                            String.Join(" AND ", conds));
                    // Only the first row is used; if nothing matches, account stays null and goes
                    // through the same data constructor as a found account.
                    foreach (DataRow row in tab.Rows)
                    {
                        account = new UserAccount
                        {
                            ClassAdFragmentId = row.GetGuid("ClassAdFragmentId"),
                            ClassBaseFragmentId = row.GetGuid("ClassBaseFragmentId"),
                            ObjectId = row.GetGuid("ObjectId"),
                            OwnerFirstName = row.GetString("OwnerFirstName"),
                            OwnerFragmentId = row.GetNGuid("OwnerFragmentId"),
                            OwnerGender = row.GetNInteger("OwnerGender"),
                            OwnerLastName = row.GetString("OwnerLastName"),
                            OwnerMailAddress = row.GetString("OwnerMailAddress"),
                            OwnerObjectId = row.GetNGuid("OwnerObjectId"),
                        };
                        break;
                    }
                }
                else return new GenericResult<UserAccount>(ok: false, data: null, message: $"Account info for '{windowsUserName}' could not be loaded because the paramater seems invalid.");
            }
            catch (Exception ex)
            {
                return new GenericResult<UserAccount>(ex, $"Account info for '{windowsUserName}' could not be loaded.");
            }
            return new GenericResult<UserAccount>(account);
        }
    }
}
