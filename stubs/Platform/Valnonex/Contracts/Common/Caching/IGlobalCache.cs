// Stand-in for the application platform: the cache shared by all modules of the server (key to value).
namespace Valnonex.Contracts.Common.Caching
{
    public interface IGlobalCache
    {
        bool TryGet(string key, out object value);

        void Set(string key, object value);

        void Remove(string key);
    }
}
