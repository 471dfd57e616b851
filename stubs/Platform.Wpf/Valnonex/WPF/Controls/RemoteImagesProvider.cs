// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.IO;
using Valnonex.Services.Client;
using Valnonex.Services.Client.ResourceManagement;
namespace Valnonex.WPF.Controls
{
    /// <summary>Image provider that downloads from ServerFolder into LocalFolder.</summary>
    public class RemoteImagesProvider : IImageResourceProvider
    {
        private readonly DownloadResourceVisitor _visitor;

        public RemoteImagesProvider(DownloadResourceVisitor visitor, IServiceFactoryProvider serviceFactory)
        {
            _visitor = visitor;
            ServiceFactory = serviceFactory;
        }

        public IServiceFactoryProvider ServiceFactory { get; }

        public string ServerFolder { get; set; }

        public string LocalFolder { get; set; }

        public bool Download(ImageResourceItem item)
        {
            string local = item.FileName ?? Path.Combine(LocalFolder ?? string.Empty, item.Address);
            return _visitor.Download(item.Address, local);
        }
    }
}
