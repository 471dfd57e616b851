// Stand-in for the application platform.
namespace Valnonex.Services.Client
{
    public enum AuthenticationType
    {
        None,
        Windows,
        Jwt,
    }
}
