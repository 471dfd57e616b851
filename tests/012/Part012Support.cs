/*
 * Finds a free loopback port by binding a listener to port 0 and releasing it, then starts the
 * stub server on a URL with that port. JWT payloads are built and read back as base64url JSON.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Stubs.Servers;

namespace Valnonex.Tests.Part012
{
    /// <summary>Starts the token exchange replacement on a free 127.0.0.1 port and reads/makes JWTs.</summary>
    internal static class Part012Support
    {
        public static string FreeExchangeUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/federation/Token/ExchangePAT";
        }

        public static TokenExchangeServer StartServer(out string url, int lifetimeSeconds = 3600)
        {
            url = FreeExchangeUrl();
            var server = new TokenExchangeServer(url, lifetimeSeconds);
            server.Start();
            return server;
        }

        public static JObject Claims(string jwt)
        {
            // The payload is the second dot-separated segment; base64url uses '-' and '_' where
            // base64 uses '+' and '/'.
            string s = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Restores the padding that base64url drops: a 10-character string gets (4 - 2) % 4 =
            // 2 '=' characters, and an 8-character one gets none.
            s += new string('=', (4 - s.Length % 4) % 4);
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(s)));
        }

        /// <summary>An unsigned token with the given iat/exp, seconds from now.</summary>
        public static string Jwt(int iatFromNow, int expFromNow)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string payload = "{\"sub\":\"seed\",\"iat\":" + (now + iatFromNow) + ",\"exp\":" + (now + expFromNow) + "}";
            // The signature segment is left empty, and the payload is base64url-encoded with its
            // padding removed so Claims can read it back.
            return "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".";
        }
    }
}
