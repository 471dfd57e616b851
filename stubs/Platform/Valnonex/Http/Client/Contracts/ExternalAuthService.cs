// Stand-in for the application platform: no identity provider is reached here; a connection's token is the
// setting ServiceConnectionToken.<connection id> (connections created through the factory use their source's).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Stubs;
using Valnonex.DataLayer.Persistence.Services;

namespace Valnonex.Http.Client.Contracts
{
    public class ExternalAuthService : IExternalAuthService
    {
        public ExternalAuthInfo GetAccessToken(string serviceConnectionId)
        {
            var token = StubSettings.Get("ServiceConnectionToken." + ServiceConnectionFactory.CredentialsOf(serviceConnectionId));
            if (string.IsNullOrEmpty(token))
                throw new InvalidOperationException("The service connection '" + serviceConnectionId + "' has no credentials.");
            return new ExternalAuthInfo { AccessToken = token };
        }

        public bool ValidateUrl(ExternalAuthInfo authInfo, string url, Dictionary<string, string> headers)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(authInfo.TokenType, authInfo.AccessToken);
                foreach (var header in headers ?? new Dictionary<string, string>())
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                return client.SendAsync(request).Result.IsSuccessStatusCode;
            }
        }
    }
}
