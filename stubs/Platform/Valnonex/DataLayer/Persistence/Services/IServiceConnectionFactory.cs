// Stand-in for the application platform: creates service connections (stored credentials for a remote service).
using System;

namespace Valnonex.DataLayer.Persistence.Services
{
    public interface IServiceConnectionFactory
    {
        /// <summary>A new connection named <paramref name="name"/> that uses the credentials of <paramref name="sourceConnectionId"/>, in the scope; its id.</summary>
        Guid CreateConnection(string name, string sourceConnectionId, Guid scopeId);
    }
}
