// Stand-in for the application platform: checks an API token and gives back its identity.
using System.Security.Claims;

namespace Valnonex.Auth.Contracts.ApiToken
{
    public interface ITokenAuthenticationValidator
    {
        /// <summary>
        /// The token's identity, authenticated when signature and lifetime hold (and the audience, when one is given, matches);
        /// an unauthenticated identity otherwise.
        /// </summary>
        ClaimsIdentity ValidateJwtTokenForClaimsIdentity(string token, string audience);
    }
}
