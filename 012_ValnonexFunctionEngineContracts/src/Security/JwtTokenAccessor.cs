using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Text;

namespace Valnonex.FunctionEngine.Contracts.Security
{
    /// <summary>
    /// Unified ITokenAccessor for Direct Task v2.
    ///
    /// Holds an access JWT and auto-refreshes it BEFORE expiry by exchanging the long-lived API token
    /// (sent as "Authorization: Bearer ...") via POST {exchangeUrl}
    /// (e.g. https://.../federation/Token/ExchangePAT). Only access tokens are cached -- the long-lived
    /// API token is held in a field and never logged.
    ///
    /// Scheduling model: "effective lifetime" Tc = exp - iat. When no positive lifetime is known the
    /// configured refresh window (10 min by default) is used. Otherwise the token is refreshed
    /// refreshPeriod = min(maxRefreshWindow, Tc/4) ahead of expiry. Examples (max window 10 min):
    ///   - 1-hour token:  Tc/4 = 15 min -> clamped to 10 min before expiry.
    ///   - 30-min token:  Tc/4 = 7.5 min -> refresh fires at 7.5 min before expiry.
    /// </summary>
    public sealed class JwtTokenAccessor : ITokenAccessor
    {
        /// <summary>Production refresh window. Hardcoded to 10 min by default; the constructor
        /// <see cref="JwtTokenAccessor(string, string, string, Action{RefreshReason,string}, TimeSpan?)"/>
        /// accepts an optional override.</summary>
        public static readonly TimeSpan DefaultRefreshWindow = TimeSpan.FromMinutes(10);

        private readonly string _apiToken;
        private readonly string _exchangeUrl;
        private readonly TimeSpan _refreshWindowOverride;
        private readonly Action<RefreshReason, string> _logRefresh;
        private readonly HttpClient _exchangeClient;
        private readonly object _lock = new object();
        private string _token;
        private DateTime _expiresUtc = DateTime.MinValue;
        private int _lifetimeSeconds; // exp - iat, Tc.

        /// <param name="apiToken">Long-lived API token. Sent as "Authorization: Bearer ..." on every exchange. NOT logged.</param>
        /// <param name="exchangeUrl">Absolute URL of the federation ExchangePAT endpoint.</param>
        /// <param name="initialAccessToken">Optional already-obtained access token; used to seed the cache.</param>
        /// <param name="logRefresh">Optional logger callback invoked once per refresh, e.g. log.Info(msg, reason).</param>
        /// <param name="refreshWindowOverride">Optional refresh-window cap that overrides <see cref="DefaultRefreshWindow"/> (10 min).
        ///   Pass e.g. 30 seconds to see a refresh after 30 s end-to-end. Production callers leave it null.</param>
        public JwtTokenAccessor(string apiToken, string exchangeUrl, string initialAccessToken = null,
            Action<RefreshReason, string> logRefresh = null, TimeSpan? refreshWindowOverride = null)
        {
            if (string.IsNullOrEmpty(apiToken)) throw new ArgumentException("apiToken is required.", nameof(apiToken));
            if (string.IsNullOrEmpty(exchangeUrl)) throw new ArgumentException("exchangeUrl is required.", nameof(exchangeUrl));
            _apiToken = apiToken;
            _exchangeUrl = exchangeUrl;
            _refreshWindowOverride = refreshWindowOverride ?? DefaultRefreshWindow;
            _logRefresh = logRefresh;
            _exchangeClient = new HttpClient();

            if (!string.IsNullOrEmpty(initialAccessToken))
            {
                // Any result is ignored: an initial token without a readable exp leaves the cache
                // empty, and the first read of Token exchanges.
                TryStoreToken(initialAccessToken, RefreshReason.Bootstrap);
            }
        }

        /// <summary>Current access JWT, refreshing it first if it is within the refresh window of expiry.</summary>
        public string Token
        {
            get
            {
                if (!IsValid())
                {
                    lock (_lock)
                    {
                        // Another thread may have refreshed while this one waited for the lock, so
                        // the check is repeated to avoid a second exchange.
                        if (!IsValid()) // double-check under lock
                        {
                            Exchange(RefreshReason.Proactive);
                        }
                    }
                }
                // Read outside the lock, so a caller that skipped the lock may see the token
                // another thread just stored.
                return _token;
            }
        }

        /// <summary>Forces an exchange. Used by the reactive 406 handler when the proactive refresh
        /// didn't fire early enough (e.g. token had &lt; refresh-window of life but was accepted).</summary>
        public void Refresh()
        {
            string refused = _token;
            lock (_lock)
            {
                // A thread that was queued behind another refresh finds a new token here and
                // does not exchange again.
                if (ReferenceEquals(_token, refused))
                {
                    Exchange(RefreshReason.Reactive406);
                }
            }
        }

        /// <summary>True only if there is a token and we are still outside its refresh window
        /// (i.e. &gt; refreshPeriod until exp). Falls back to the configured refresh window when
        /// no positive lifetime is known.</summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(_token)) return false;
            TimeSpan window = GetRefreshPeriod();
            // Strict comparison: a token exactly one refresh period from expiry already counts as
            // stale.
            return DateTime.UtcNow.Add(window) < _expiresUtc;
        }

        /// <summary>Tc/4 computed from the parsed token (capped at <see cref="_refreshWindowOverride"/>),
        /// or <see cref="_refreshWindowOverride"/> (defaults to 10 min) when no positive lifetime is known.</summary>
        private TimeSpan GetRefreshPeriod()
        {
            // With no positive lifetime the whole configured window is the lead time, so a token
            // with less than the window left is refreshed on every read.
            if (_lifetimeSeconds <= 0) return _refreshWindowOverride;
            // Dividing by 4.0 keeps fractions: a 1799-second lifetime gives a lead of 449.75
            // seconds.
            var tcMin = TimeSpan.FromSeconds(_lifetimeSeconds / 4.0);
            return tcMin < _refreshWindowOverride ? tcMin : _refreshWindowOverride;
        }

        /// <summary>POSTs the API token in the Authorization header and parses the access JWT out of the
        /// response envelope's RawToken field.</summary>
        private void Exchange(RefreshReason reason)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, _exchangeUrl))
            {
                // The API token is sent as "Authorization: Bearer {api-token}".
                // We use a manual header assignment rather than httpClient.DefaultRequestHeaders so the
                // token never lingers in any incidentally-captured HttpClient default state.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _apiToken);
                request.Content = new StringContent(string.Empty);
                HttpResponseMessage response;
                try
                {
                    // Blocks the calling thread, which may hold _lock, until the exchange
                    // finishes; every other reader waiting on the lock waits as long.
                    response = _exchangeClient.SendAsync(request).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    // Transport failures are wrapped so callers see one exception type for a
                    // failed exchange; the endpoint URL goes into the message, the API token does
                    // not.
                    throw new AuthenticationException(
                        "Token exchange call to " + _exchangeUrl + " failed: " + ex.Message, ex);
                }
                using (response)
                {
                    // 406 is checked first and kept as AuthenticationException, since it means the
                    // API token itself was refused.
                    if (response.StatusCode == HttpStatusCode.NotAcceptable)
                    {
                        throw new AuthenticationException("Token exchange returned 406 (API token expired or not acceptable).");
                    }
                    if (response.StatusCode == HttpStatusCode.ServiceUnavailable
                        || response.StatusCode == HttpStatusCode.NotFound
                        || response.StatusCode == HttpStatusCode.GatewayTimeout
                        || response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // These statuses are raised as a plain Exception rather than
                        // AuthenticationException, so callers can treat an unreachable server
                        // apart from refused credentials.
                        throw new Exception(string.Format(
                            "Can't reach application server at {0}. Http status: {1}.", _exchangeUrl, response.StatusCode));
                    }
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new AuthenticationException(string.Format(
                            "Token exchange failed. Http status: {0}.", response.StatusCode));
                    }

                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    string token = ExtractRawToken(body);
                    if (string.IsNullOrEmpty(token))
                    {
                        throw new AuthenticationException("Token exchange returned an empty token.");
                    }
                    // The new token replaces the cached one only when its exp can be read;
                    // otherwise the old token and expiry stay in place.
                    if (!TryStoreToken(token, reason))
                    {
                        throw new AuthenticationException("Token exchange returned a token whose 'exp' claim could not be parsed.");
                    }
                }
            }
        }

        /// <summary>Decodes the JWT payload (base64url, no signature verification — the server verifies),
        /// reads exp + iat, then caches the new token and emits the refresh log line.</summary>
        private bool TryStoreToken(string jwt, RefreshReason reason)
        {
            int exp, iat;
            // exp must be positive because zero is also the value returned when the claim is
            // missing or unreadable.
            if (!TryReadExpAndIat(jwt, out exp, out iat) || exp <= 0)
            {
                return false;
            }
            // These fields are written without a barrier, and Token may read them outside the
            // lock, so a reader can briefly pair the new token with the old expiry.
            _token = jwt;
            _expiresUtc = DateTimeOffset.FromUnixTimeSeconds(exp).UtcDateTime;
            // Without iat the lifetime is measured from now, so a token whose exp has already
            // passed gives zero or a negative value and the full window applies.
            _lifetimeSeconds = iat > 0 ? (exp - iat) : (int)((_expiresUtc - DateTime.UtcNow).TotalSeconds);

            var refreshPeriod = GetRefreshPeriod();
            _logRefresh?.Invoke(reason, string.Format(
                "TokenAccessor refreshed access token (reason={0}, exp={1:o}, lifetimeSec={2}, refreshPeriod={3}).",
                reason, _expiresUtc, _lifetimeSeconds, refreshPeriod));
            return true;
        }

        // --- tiny JWT helpers (no third-party deps) ---

        /// <summary>Reads "exp" and "iat" (NumericDate, seconds since epoch) out of the JWT payload.
        /// Returns false if the JWT is malformed or has no exp.</summary>
        internal static bool TryReadExpAndIat(string jwt, out int exp, out int iat)
        {
            exp = 0; iat = 0;
            if (string.IsNullOrEmpty(jwt)) return false;
            string[] parts = jwt.Split('.');
            // Only the payload segment is read, so a token with just header and payload still
            // passes; the signature is never checked here.
            if (parts.Length < 2) return false;
            string payloadJson;
            try
            {
                byte[] data = FromBase64Url(parts[1]);
                payloadJson = Encoding.UTF8.GetString(data);
            }
            catch
            {
                // Bad base64 or bad UTF-8 counts as a malformed token rather than an error.
                return false;
            }
            exp = ReadIntClaim(payloadJson, "exp");
            iat = ReadIntClaim(payloadJson, "iat");
            // A missing or unreadable iat stays 0 and does not fail the parse.
            return exp > 0;
        }

        private static int ReadIntClaim(string json, string claim)
        {
            // Plain text search on the quoted name: the first match anywhere in the payload wins,
            // including one inside a string value or a nested object.
            string needle = "\"" + claim + "\"";
            int idx = json.IndexOf(needle, StringComparison.Ordinal);
            if (idx < 0) return 0;
            idx += needle.Length;
            while (idx < json.Length && (json[idx] == ' ' || json[idx] == '\t')) idx++;
            if (idx >= json.Length || json[idx] != ':') return 0;
            idx++;
            while (idx < json.Length && (json[idx] == ' ' || json[idx] == '\t')) idx++;
            int start = idx;
            while (idx < json.Length && json[idx] >= '0' && json[idx] <= '9') idx++;
            if (idx == start) return 0;
            int val;
            // More digits than an int holds make TryParse fail, and the claim reads as 0.
            return int.TryParse(json.Substring(start, idx - start), out val) ? val : 0;
        }

        private static byte[] FromBase64Url(string segment)
        {
            string s = segment.Replace('-', '+').Replace('_', '/');
            int mod = s.Length % 4;
            // Base64url drops padding; a 22-character segment gets "==" so that
            // Convert.FromBase64String accepts it.
            if (mod > 0) s += new string('=', 4 - mod);
            return Convert.FromBase64String(s);
        }

        /// <summary>Pulls the access JWT out of the federation exchange response envelope
        /// ({"RawToken":"&lt;jwt&gt;"}). The access token lands in the RawToken property.</summary>
        internal static string ExtractRawToken(string body)
        {
            if (string.IsNullOrEmpty(body)) return null;
            // The property name is matched ignoring case, but the value must be a quoted string
            // right after the colon.
            int at = body.IndexOf("\"RawToken\"", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return null;
            at += "\"RawToken\"".Length;
            while (at < body.Length && (body[at] == ' ' || body[at] == '\t')) at++;
            if (at >= body.Length || body[at] != ':') return null;
            at++;
            while (at < body.Length && (body[at] == ' ' || body[at] == '\t')) at++;
            if (at >= body.Length || body[at] != '"') return null;
            at++;
            int start = at;
            while (at < body.Length && body[at] != '"') at++;
            // With no closing quote the rest of the body is returned as the token.
            return at <= body.Length ? body.Substring(start, at - start) : null;
        }
    }
}
