// Stand-in for the application platform.
namespace Valnonex.Services.Client.ResourceManagement
{
    /// <summary>An image known by its server address and its local file name.</summary>
    public class ImageResourceItem
    {
        public string Address { get; set; }
        public string FileName { get; set; }
        public bool IsAvailable { get; set; }
    }
}
