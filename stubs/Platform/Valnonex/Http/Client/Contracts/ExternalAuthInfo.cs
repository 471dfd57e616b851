// Stand-in for the application platform: an access token obtained through a service connection.
namespace Valnonex.Http.Client.Contracts
{
    public class ExternalAuthInfo
    {
        public string AccessToken { get; set; }

        public string TokenType { get; set; } = "Bearer";
    }
}
