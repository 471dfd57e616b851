// Stand-in for the application platform: the server configuration (keys "Section-key").
namespace Valnonex.Common
{
    public interface IConfigurationProvider
    {
        /// <summary>The value of a key (null when not set).</summary>
        string this[string key] { get; }

        int GetInt(string key, int defaultValue);
    }
}
