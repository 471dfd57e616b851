// Stand-in for the application platform: properties of the web request being served.
namespace Valnonex.WebApi.Contracts
{
    public interface IRequestPropertiesProvider
    {
        /// <summary>A header of the current request (null when absent).</summary>
        string GetHeader(string name);

        /// <summary>The physical path of a virtual path of the web application.</summary>
        string GetMapPath(string virtualPath);
    }
}
