// Stand-in for the application platform.
namespace Valnonex.Services.Client.ResourceManagement
{
    public class ImageResourceItem
    {
    }
}
