// Stand-in for the application server's federation token exchange endpoint (POST .../Token/ExchangePAT).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    /// <summary>
    /// Exchanges a long-lived API token, presented as "Authorization: Bearer ...", for a signed access
    /// JWT (HS256 with a key made at start) whose claims name the API token's hash and run from now for
    /// the configured lifetime. Answers 401 without a bearer token, 406 for a revoked API token,
    /// 405 for other verbs and 404 for other paths.
    /// </summary>
    public sealed class TokenExchangeServer : IDisposable
    {
        private static readonly Dictionary<string, TokenExchangeServer> Running = new Dictionary<string, TokenExchangeServer>();

        private readonly Uri _uri;
        private readonly string _path;
        private TcpListener _listener;
        private readonly byte[] _signingKey = new byte[32];
        private readonly ConcurrentDictionary<string, bool> _revoked = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, string> _issued = new ConcurrentDictionary<string, string>();

        /// <param name="exchangeUrl">Full exchange address on 127.0.0.1, e.g. http://127.0.0.1:18412/federation/Token/ExchangePAT.</param>
        /// <param name="lifetimeSeconds">exp - iat of the access tokens handed out.</param>
        public TokenExchangeServer(string exchangeUrl, int lifetimeSeconds = 3600)
        {
            _uri = new Uri(exchangeUrl);
            _path = _uri.AbsolutePath.TrimEnd('/');
            LifetimeSeconds = lifetimeSeconds;
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(_signingKey);
        }

        public int LifetimeSeconds { get; set; }

        /// <summary>Access tokens handed out so far (jti to subject).</summary>
        public int IssuedCount => _issued.Count;

        /// <summary>Starts (once per address) the server the "TokenExchangeUrl" setting names.</summary>
        public static TokenExchangeServer Start(string exchangeUrl)
        {
            lock (Running)
            {
                string key = new Uri(exchangeUrl).GetLeftPart(UriPartial.Authority);
                if (!Running.TryGetValue(key, out TokenExchangeServer server))
                {
                    int lifetime;
                    server = new TokenExchangeServer(exchangeUrl,
                        int.TryParse(StubSettings.Get("TokenExchangeLifetimeSeconds"), out lifetime) ? lifetime : 3600);
                    server.Start();
                    Running[key] = server;
                }
                return server;
            }
        }

        public void Start() => _listener = ListenerLoop.Start(_uri, Handle, "TokenExchangeServer");

        /// <summary>From now on the exchange refuses this API token with 406.</summary>
        public void Revoke(string apiToken) => _revoked[apiToken] = true;

        public void Dispose()
        {
            _listener?.Stop();
        }

        private void Handle(ListenerLoop.Context context)
        {
            ListenerLoop.Response response = context.Response;
            if (!string.Equals(context.Request.Url.AbsolutePath.TrimEnd('/'), _path, StringComparison.OrdinalIgnoreCase))
            {
                response.StatusCode = 404;
                return;
            }
            if (context.Request.HttpMethod != "POST")
            {
                response.StatusCode = 405;
                return;
            }
            string header = context.Request.Headers["Authorization"] ?? "";
            string apiToken = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            if (apiToken.Length == 0)
            {
                response.StatusCode = 401;
                return;
            }
            if (_revoked.ContainsKey(apiToken))
            {
                response.StatusCode = 406;
                return;
            }

            string jwt = Issue(apiToken, context.Request.Url.GetLeftPart(UriPartial.Authority));
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { RawToken = jwt }));
            response.StatusCode = 200;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private string Issue(string apiToken, string issuer)
        {
            string subject;
            using (var sha = SHA256.Create())
                subject = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(apiToken))).Replace("-", "").ToLowerInvariant();
            long iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string jti = Guid.NewGuid().ToString("N");
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                sub = subject, iss = issuer, jti, iat, exp = iat + LifetimeSeconds,
            })));
            string signature;
            using (var hmac = new HMACSHA256(_signingKey))
                signature = Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload)));
            _issued[jti] = subject;
            return header + "." + payload + "." + signature;
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
