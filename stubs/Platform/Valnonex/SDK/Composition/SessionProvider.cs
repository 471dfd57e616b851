// Stand-in for the software-distribution server's SDK: opens sessions on the server.
using System;
using Stubs.Servers;
using Valnonex.SDK.Contracts;

namespace Valnonex.SDK.Composition
{
    public static class SessionProvider
    {
        /// <summary>
        /// A session on the server at host:port. The stand-in reaches the local replacement server
        /// (<see cref="EmpirumServer"/>) listening there; any other address fails to connect.
        /// </summary>
        public static ISession CreateSession(string host, int port, string userName, string password, bool useWindowsAuthentication, string protocol, bool useSsl)
        {
            EmpirumServer server = EmpirumServer.Find(host, port);
            if (server == null)
                throw new InvalidOperationException("No distribution server listens at " + host + ":" + port);
            return server.OpenSession(userName, password);
        }
    }
}
