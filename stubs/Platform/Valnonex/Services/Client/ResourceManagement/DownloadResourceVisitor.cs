// Stand-in for the application platform.
using System.IO;
namespace Valnonex.Services.Client.ResourceManagement
{
    /// <summary>
    /// Copies a resource from the repository's resource folder (setting RepositoryResourceFolder)
    /// to a local file; without that folder nothing can be fetched.
    /// </summary>
    public class DownloadResourceVisitor
    {
        public DownloadResourceVisitor(IServiceFactoryProvider serviceFactory)
        {
            ServiceFactory = serviceFactory;
        }

        public IServiceFactoryProvider ServiceFactory { get; }

        public bool Download(string serverPath, string localFile)
        {
            string root = Stubs.StubSettings.Get("RepositoryResourceFolder");
            if (string.IsNullOrEmpty(root))
                return false;
            string source = Path.Combine(root, serverPath);
            if (!File.Exists(source))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(localFile));
            File.Copy(source, localFile, true);
            return true;
        }
    }
}
