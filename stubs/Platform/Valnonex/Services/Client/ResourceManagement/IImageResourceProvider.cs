// Stand-in for the application platform.
namespace Valnonex.Services.Client.ResourceManagement
{
    /// <summary>Fetches images from a server folder into a local folder.</summary>
    public interface IImageResourceProvider
    {
        string ServerFolder { get; set; }
        string LocalFolder { get; set; }

        /// <summary>Makes sure the item's file exists locally; true when it does afterwards.</summary>
        bool Download(ImageResourceItem item);
    }
}
