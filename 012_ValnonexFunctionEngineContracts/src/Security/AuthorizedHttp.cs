using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Valnonex.FunctionEngine.Contracts.Security;

/// <summary>
/// Authorized HTTP call helper for arbitrary request shapes, built on HttpClient.
///
/// Pattern:
///   - Adds the Bearer header and sets default Accept media types when the request
///     has none.
///   - On 406 Not Acceptable from the response, the bearer token is treated as stale,
///     the supplied token accessor is asked to refresh, and the request is retried
///     once.
///   - Caller is responsible for owning the HttpClient lifetime; use a shared
///     IHttpClientFactory in production paths.
/// </summary>
public static class AuthorizedHttp
{
    private const string AcceptHeaderValue = "application/json, text/plain, */*";

    /// <summary>
    /// Sends an authorized request. Caller supplies a factory rather than a single
    /// HttpRequestMessage because HttpRequestMessage cannot be reused after send
    /// (the body stream is consumed in either case).
    /// </summary>
    /// <param name="client">Reusable HttpClient (shared per HttpClientFactory).</param>
    /// <param name="tokenAccessor">Token source.</param>
    /// <param name="buildRequest">Builds the request once per send attempt.</param>
    /// <param name="completionOption">Forwarded to HttpClient.SendAsync; defaults to ResponseHeadersRead.</param>
    /// <param name="ct">Cancellation token.</param>
    public static async Task<HttpResponseMessage> SendAuthorizedRequestAsync(
        HttpClient client,
        ITokenAccessor tokenAccessor,
        Func<HttpRequestMessage> buildRequest,
        HttpCompletionOption completionOption = HttpCompletionOption.ResponseHeadersRead,
        CancellationToken ct = default)
    {
        if (client == null)
            throw new ArgumentNullException(nameof(client));
        if (tokenAccessor == null)
            throw new ArgumentNullException(nameof(tokenAccessor));
        if (buildRequest == null)
            throw new ArgumentNullException(nameof(buildRequest));

        HttpRequestMessage request = buildRequest();
        ApplyAuth(request, tokenAccessor.Token);

        HttpResponseMessage response = await client.SendAsync(request, completionOption, ct).ConfigureAwait(false);

        // Every status other than 406, including 401 and other failures, goes back to the caller
        // unchanged. The caller owns and disposes the returned response.
        if (response.StatusCode != HttpStatusCode.NotAcceptable)
        {
            return response;
        }

        // 406 → token stale. Refresh and retry once.
        response.Dispose();
        request.Dispose();

        tokenAccessor.Refresh();

        // This needs a fresh message from the factory because the disposed first request cannot be
        // sent again.
        HttpRequestMessage retry = buildRequest();
        ApplyAuth(retry, tokenAccessor.Token);
        // The retry's response is returned whatever its status, even another 406, so one call
        // sends at most two requests.
        return await client.SendAsync(retry, completionOption, ct).ConfigureAwait(false);
    }

    private static void ApplyAuth(HttpRequestMessage request, string token)
    {
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        // Authorization is always overwritten, so the retry carries the refreshed token. An Accept
        // header set by the factory is kept as built.
        if (!request.Headers.Accept.Any())
        {
            request.Headers.Accept.ParseAdd(AcceptHeaderValue);
        }
    }
}
