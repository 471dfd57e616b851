/*
 * Tests JwtTokenAccessor against a local token exchange server. The issued token's subject is a
 * hash of the api token, and its lifetime follows the server's setting. A token is cached until it
 * enters its refresh window, and Refresh forces a new exchange. A seeded token is exchanged on
 * first read only inside the window. Refused credentials and wrong endpoints raise distinct
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using Valnonex.FunctionEngine.Contracts.Security;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class TokenAccessorTests
    {
        [Fact]
        public void Token_exchanges_the_api_token_at_the_server_the_settings_name()
        {
            // No StartServer here: the exchange endpoint is named in the settings handed to the
            // bootstrap, and the accessor is pointed at the same URL.
            string url = Part012Support.FreeExchangeUrl();
            var settings = new Dictionary<string, string> { ["TokenExchangeUrl"] = url, ["TokenExchangeLifetimeSeconds"] = "3600" };
            Stubs.PlatformBootstrap.Start(settings, new[] { typeof(JwtTokenAccessor).Assembly });

            var accessor = new JwtTokenAccessor("api-token-1", url);
            string jwt = accessor.Token;

            var claims = Part012Support.Claims(jwt);
            string hash;
            // The expected subject is the lowercase hex SHA-256 digest of the api token's UTF-8
            // bytes.
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("api-token-1")).Select(b => b.ToString("x2")));
            Assert.Equal(hash, (string)claims["sub"]);
            Assert.Equal(3600, (long)claims["exp"] - (long)claims["iat"]);
            // Same reference: the second read returns the cached string without another exchange.
            Assert.Same(jwt, accessor.Token);
        }

        [Fact]
        public void Refresh_exchanges_again_although_the_cached_token_is_still_fresh()
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                var reasons = new List<RefreshReason>();
                var accessor = new JwtTokenAccessor("api-token-2", url, logRefresh: (r, _) => reasons.Add(r));
                string first = accessor.Token;

                accessor.Refresh();

                Assert.NotEqual(first, accessor.Token);
                Assert.Equal(2, server.IssuedCount);
                // The first read is logged as Proactive and the forced Refresh as Reactive406,
                // matching the two tokens the server issued.
                Assert.Equal(new[] { RefreshReason.Proactive, RefreshReason.Reactive406 }, reasons.ToArray());
            }
        }

        [Theory]
        // lifetime 100 s: lead Tc/4 = 25 s; 20 s left is inside it
        [InlineData(-80, 20, null, true)]
        // lifetime 60 s: lead 15 s; 20 s left is outside it
        [InlineData(-40, 20, null, false)]
        // lifetime 3600 s: Tc/4 = 900 s capped at the 10 min default, 10 s left is inside it
        [InlineData(-3590, 10, null, true)]
        // the same token with the window capped at 5 s is kept
        [InlineData(-3590, 10, 5, false)]
        public void A_token_within_its_refresh_window_is_exchanged_on_read(int iat, int exp, int? windowSeconds, bool exchanged)
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                string seed = Part012Support.Jwt(iat, exp);
                var accessor = new JwtTokenAccessor("api-token-3", url, seed, null,
                    windowSeconds.HasValue ? TimeSpan.FromSeconds(windowSeconds.Value) : (TimeSpan?)null);

                string token = accessor.Token;

                // The accessor returns the seed unchanged unless it exchanged, so inequality with
                // the seed marks an exchange.
                Assert.Equal(exchanged, token != seed);
                Assert.Equal(exchanged ? 1 : 0, server.IssuedCount);
            }
        }

        [Fact]
        public void Token_is_cached_until_the_refresh_window_then_exchanged()
        {
            using (var server = Part012Support.StartServer(out string url, lifetimeSeconds: 8))
            {
                var accessor = new JwtTokenAccessor("api-token-4", url);
                string first = accessor.Token;
                Assert.Same(first, accessor.Token);

                // lead = 8 s / 4 = 2 s: at most 6 s after issue the token counts as stale
                System.Threading.Thread.Sleep(6100);

                // After 6.1 s the 8 s token has 1.9 s left, inside the 2 s lead, so this read
                // exchanges again.
                Assert.NotEqual(first, accessor.Token);
                Assert.Equal(2, server.IssuedCount);
            }
        }

        [Fact]
        public void A_refused_api_token_fails_with_AuthenticationException()
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                // The server refuses the revoked api token, and the accessor reports this as an
                // AuthenticationException naming status 406.
                server.Revoke("api-token-5");
                var accessor = new JwtTokenAccessor("api-token-5", url);

                var ex = Assert.Throws<AuthenticationException>(() => accessor.Token);
                Assert.Contains("406", ex.Message);
            }
        }

        [Fact]
        public void An_unknown_endpoint_is_reported_as_unreachable_server_not_as_refused_credentials()
        {
            using (Part012Support.StartServer(out string url))
            {
                var accessor = new JwtTokenAccessor("api-token-6", url + "/wrong");

                // Assert.Throws matches the exact type, so a NotFound from a wrong path must
                // surface as a plain Exception, not as AuthenticationException.
                var ex = Assert.Throws<Exception>(() => accessor.Token);
                Assert.Contains("NotFound", ex.Message);
            }
        }
    }
}
