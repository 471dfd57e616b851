// Stand-in for the application platform: the security token service's client settings (settings Sts.{clientId}.Scope / .RedirectUri).
namespace Valnonex.Auth.STS.Data
{
    public class StsOAuth2ConfigRepository
    {
        public StsOAuth2Config GetByClientId(string clientId)
        {
            return new StsOAuth2Config
            {
                ClientId = clientId,
                Scope = Stubs.StubSettings.Get("Sts." + clientId + ".Scope", "openid"),
                RedirectUri = Stubs.StubSettings.Get("Sts." + clientId + ".RedirectUri", "http://127.0.0.1/")
            };
        }
    }
}
