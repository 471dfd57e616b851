/*
 * Reads and writes web server entries. Reads map rows of PLSLWebServerClassBase to ServerInfo
 * through ToServer. Writes go through the generic record repository for PLSLWebServerType, which
 * creates or loads a ServerRecord that Fill then populates before it is saved. An update first
 * resolves the server's object ID from its ID, object ID or name. Add assigns a new ID when the
 * caller gives none.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using static Stubs.Data.ValueConvert;

namespace Valnonex.Pandora.Persistence
{
    public class ServerRepository : RepositoryBase, IServerRepository
    {
        private const string ServerTypeName = "PLSLWebServerType";
        private const string ServerClass = "PLSLWebServerClassBase";
        /// <summary>
        /// One column list shared by every read, so every ServerInfo is built from the same fields
        /// that ToServer expects.
        /// </summary>
        private const string Columns = "ID, [Expression-ObjectID], Name, Description, ConnectionId, BaseUrl, MetaInfoUrl, AllowSynchronization, ProxyBaseUrl";

        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ServerRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        /// <summary>
        /// Fetched from the provider on every use, not cached.
        /// </summary>
        private IRecordRepository<ServerRecord> Records => _recordRepositoryProvider.GetRepository<ServerRecord>(ServerTypeName);

        /// <summary>
        /// The same value is compared with both the ID column and the object ID, so either key
        /// finds the server. Returns the first match, or null.
        /// </summary>
        public ServerInfo GetServer(Guid serverId) => Find("ID = @id OR [Expression-ObjectID] = @id", ("@id", serverId));

        public ServerInfo GetServer(string serverName) => Find("Name = @name", ("@name", serverName));

        public ServerInfo[] GetServers() => DbProvider.GetUnsecureData(ServerClass, Columns, (string)null, ToServer);

        /// <summary>
        /// Resolves the object ID first. An unknown server yields Guid.Empty, which makes Write
        /// throw.
        /// </summary>
        public void Update(Guid serverId, ServerInfo serverInfo) => Write(ObjectIdOf("ID = @id OR [Expression-ObjectID] = @id", ("@id", serverId)), serverInfo);

        public void Update(string serverName, ServerInfo serverInfo) => Write(ObjectIdOf("Name = @name", ("@name", serverName)), serverInfo);

        public void Add(ServerInfo serverInfo)
        {
            // A missing ID is replaced on the caller's object, so the caller sees the ID that was
            // stored.
            if (serverInfo.Id == Guid.Empty) serverInfo.Id = Guid.NewGuid();
            ServerRecord record = Records.GetNewRecord();
            // ID is set through the adapter before Fill because Fill never writes ID.
            record.Server.Adapter.SetValue("ID", serverInfo.Id);
            Fill(record.Server, serverInfo);
            Records.Add(record);
        }

        private ServerInfo Find(string where, params (string Name, object Value)[] parameters) =>
            DbProvider.GetUnsecureData(ServerClass, Columns, where, ToServer, parameters).FirstOrDefault();

        /// <summary>
        /// Yields Guid.Empty when no row matches, which Write treats as not found.
        /// </summary>
        private Guid ObjectIdOf(string where, params (string Name, object Value)[] parameters) =>
            DbProvider.GetUnsecureData(ServerClass, "[Expression-ObjectID]", where, r => To<Guid>(r[0]), parameters).FirstOrDefault();

        private void Write(Guid objectId, ServerInfo serverInfo)
        {
            // Skips the lookup for Guid.Empty. A missing record throws ArgumentException naming
            // the server, or naming the ID when the info is null.
            ServerRecord record = (objectId == Guid.Empty ? null : Records.Get(objectId))
                ?? throw new ArgumentException("Web server not found: " + (serverInfo?.Name ?? objectId.ToString()));
            Fill(record.Server, serverInfo);
            Records.Modify(record);
        }

        /// <summary>
        /// Name is set on the fragment directly and the other fields through the adapter by column
        /// name. ID is not touched, so an update never changes it.
        /// </summary>
        private static void Fill(ServerFragment server, ServerInfo info)
        {
            server.Name = info.Name;
            server.Adapter.SetValue("Description", info.Description);
            server.Adapter.SetValue("ConnectionId", info.ConnectionId);
            server.Adapter.SetValue("BaseUrl", info.BaseUrl);
            server.Adapter.SetValue("MetaInfoUrl", info.MetaInfoUrl);
            server.Adapter.SetValue("AllowSynchronization", info.AllowSynchronization);
            server.Adapter.SetValue("ProxyBaseUrl", info.ProxyBaseUrl);
        }

        /// <summary>
        /// Id takes the ID column, and the object ID column is selected but not mapped.
        /// </summary>
        private static ServerInfo ToServer(DataRow row) => new ServerInfo
        {
            Id = To<Guid>(row["ID"]),
            Name = To<string>(row["Name"]),
            Description = To<string>(row["Description"]),
            ConnectionId = To<Guid?>(row["ConnectionId"]),
            BaseUrl = To<string>(row["BaseUrl"]),
            MetaInfoUrl = To<string>(row["MetaInfoUrl"]),
            AllowSynchronization = To<bool>(row["AllowSynchronization"]),
            ProxyBaseUrl = To<string>(row["ProxyBaseUrl"])
        };
    }
}
