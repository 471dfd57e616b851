// Stand-in for the application platform: the OAuth2 settings of a client of the security token service.
namespace Valnonex.Auth.STS.Data
{
    public class StsOAuth2Config
    {
        public string ClientId { get; set; }
        public string Scope { get; set; }
        public string RedirectUri { get; set; }
    }
}
