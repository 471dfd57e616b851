using System;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored web servers (PLSLWebServerType, class PLSLWebServerClassBase); a server's Id is its fragment ID.</summary>
    public interface IServerRepository
    {
        /// <summary>The server with this ID (fragment or object ID); null when there is none.</summary>
        ServerInfo GetServer(Guid serverId);

        /// <summary>The server with this name; null when there is none.</summary>
        ServerInfo GetServer(string serverName);

        ServerInfo[] GetServers();

        /// <summary>Writes the values of serverInfo to the stored server (its ID is kept).</summary>
        void Update(Guid serverId, ServerInfo serverInfo);

        void Update(string serverName, ServerInfo serverInfo);

        /// <summary>Stores a new server; an empty Id gets a new one (written back to serverInfo).</summary>
        void Add(ServerInfo serverInfo);
    }
}
