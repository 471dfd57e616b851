// Stand-in for the application platform.
using System.Collections.ObjectModel;
using System.IO;
namespace Valnonex.Services.Client.ResourceManagement
{
    /// <summary>Images whose files are fetched through the provider when a download is scheduled.</summary>
    public class RemoteResourceCollection<T> : ObservableCollection<T> where T : ImageResourceItem
    {
        private readonly IImageResourceProvider _provider;

        public RemoteResourceCollection(IImageResourceProvider provider)
        {
            _provider = provider;
        }

        public void ScheduleDownload()
        {
            foreach (T item in this)
                item.IsAvailable = File.Exists(item.FileName) || _provider.Download(item);
        }
    }
}
