// Stand-in for the application platform: values of the caller's session (the stand-in has no web session: none are set).
namespace Valnonex.WebApi.Contracts
{
    public static class RequestSessionExtensions
    {
        public static bool TryGetSessionKey(this IRequestPropertiesProvider provider, string key, out object value)
        {
            value = null;
            return false;
        }
    }
}
