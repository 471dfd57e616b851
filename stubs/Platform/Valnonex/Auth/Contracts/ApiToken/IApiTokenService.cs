// Stand-in for the application platform: issues the short-lived API tokens (JWT) links and downloads carry.
using System.Collections.Generic;
using System.Security.Claims;

namespace Valnonex.Auth.Contracts.ApiToken
{
    public interface IApiTokenService
    {
        /// <summary>A signed token holding the claims, valid for the given minutes.</summary>
        string CreateToken(IEnumerable<Claim> claims, int expirationMinutes);
    }
}
