/*
 * Checks AuthorizedHttp.SendAuthorizedRequestAsync with a JwtTokenAccessor that gets its tokens
 * from a local server started by Part012Support. A RecordingHandler takes the place of the
 * network: it answers with a status chosen per request and records each request's bearer token and
 * Accept header. The token server's IssuedCount shows how many tokens were fetched, which the
 * tests compare with the number of requests sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Valnonex.FunctionEngine.Contracts.Security;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class AuthorizedHttpTests
    {
        /// <summary>Answers each request with the next status and records the requests' headers.</summary>
        private sealed class RecordingHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpStatusCode> _answer;
            /// <summary>
            /// One entry per request sent, in order; the entry is null when a request carries no
            /// Authorization header.
            /// </summary>
            public readonly List<string> Bearers = new List<string>();
            public readonly List<string> Accepts = new List<string>();

            public RecordingHandler(Func<HttpRequestMessage, HttpStatusCode> answer) { _answer = answer; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                Bearers.Add(request.Headers.Authorization?.Parameter);
                Accepts.Add(request.Headers.Accept.ToString());
                return Task.FromResult(new HttpResponseMessage(_answer(request)));
            }
        }

        /// <summary>
        /// Passed as a factory so that each attempt gets a new HttpRequestMessage, since HttpClient
        /// refuses to send the same message instance twice.
        /// </summary>
        private static HttpRequestMessage Get() => new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/item");

        [Fact]
        public async Task Request_carries_the_bearer_token_and_default_accept()
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                var accessor = new JwtTokenAccessor("api-token-7", url);
                var handler = new RecordingHandler(_ => HttpStatusCode.OK);

                using (var response = await AuthorizedHttp.SendAuthorizedRequestAsync(new HttpClient(handler), accessor, Get))
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);

                // Exactly one request was sent, carrying the accessor's current token.
                Assert.Equal(new[] { accessor.Token }, handler.Bearers);
                Assert.Contains("application/json", handler.Accepts[0]);
            }
        }

        [Fact]
        public async Task A_406_refreshes_the_token_and_retries_once_with_the_new_one()
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                var accessor = new JwtTokenAccessor("api-token-8", url);
                string stale = accessor.Token;
                // Only the first token is refused with 406 and any later token gets 200, so a
                // successful retry proves a new token was fetched.
                var handler = new RecordingHandler(r => r.Headers.Authorization.Parameter == stale ? HttpStatusCode.NotAcceptable : HttpStatusCode.OK);

                using (var response = await AuthorizedHttp.SendAuthorizedRequestAsync(new HttpClient(handler), accessor, Get))
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);

                Assert.Equal(2, handler.Bearers.Count);
                Assert.NotEqual(stale, handler.Bearers[1]);
                Assert.Equal(accessor.Token, handler.Bearers[1]);
            }
        }

        [Theory]
        [InlineData(HttpStatusCode.NotAcceptable, 2)]
        [InlineData(HttpStatusCode.Unauthorized, 1)]
        public async Task At_most_two_requests_and_other_failures_go_back_unchanged(HttpStatusCode status, int requests)
        {
            using (var server = Part012Support.StartServer(out string url))
            {
                var accessor = new JwtTokenAccessor("api-token-9", url);
                // Every request gets the same status. With 406 the retry also fails and its
                // response is returned; with 401 no retry is made.
                var handler = new RecordingHandler(_ => status);

                using (var response = await AuthorizedHttp.SendAuthorizedRequestAsync(new HttpClient(handler), accessor, Get))
                    Assert.Equal(status, response.StatusCode);

                Assert.Equal(requests, handler.Bearers.Count);
                // For 406 the server issues two tokens, the first one and the refreshed one; for
                // 401 it issues only the first.
                Assert.Equal(requests, server.IssuedCount);
            }
        }
    }
}
