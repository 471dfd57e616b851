// Stand-in for the application platform: signs in to remote services through service connections.
using System.Collections.Generic;

namespace Valnonex.Http.Client.Contracts
{
    public interface IExternalAuthService
    {
        /// <summary>A token for the connection; throws when the connection has no credentials.</summary>
        ExternalAuthInfo GetAccessToken(string serviceConnectionId);

        /// <summary>True when a GET of the URL with the token (and the headers) succeeds.</summary>
        bool ValidateUrl(ExternalAuthInfo authInfo, string url, Dictionary<string, string> headers);
    }
}
