// Stand-in for the application platform.
namespace Valnonex.Services.Client.ResourceManagement
{
    /// <summary>Where downloaded images, assemblies and configuration are kept locally.</summary>
    public interface ILocalPathProvider
    {
        string GetImageLocalPath(string relativePath);
        string GetAssemblyLocalPath(string relativePath);
        string GetConfigLocalPath(string relativePath);
    }
}
