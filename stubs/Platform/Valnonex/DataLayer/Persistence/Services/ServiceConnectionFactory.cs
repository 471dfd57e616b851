// Stand-in for the application platform: the service connections created in this process, in memory.
using System;
using System.Collections.Concurrent;

namespace Valnonex.DataLayer.Persistence.Services
{
    public class ServiceConnectionFactory : IServiceConnectionFactory
    {
        /// <summary>Created connection id to the connection whose credentials it uses.</summary>
        internal static readonly ConcurrentDictionary<Guid, string> Created = new ConcurrentDictionary<Guid, string>();

        public Guid CreateConnection(string name, string sourceConnectionId, Guid scopeId)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrEmpty(sourceConnectionId)) throw new ArgumentNullException(nameof(sourceConnectionId));
            var id = Guid.NewGuid();
            Created[id] = sourceConnectionId;
            return id;
        }

        /// <summary>The connection whose credentials a connection uses (itself when it was not created here).</summary>
        public static string CredentialsOf(string connectionId) =>
            Guid.TryParse(connectionId, out var id) && Created.TryGetValue(id, out var source) ? source : connectionId;
    }
}
