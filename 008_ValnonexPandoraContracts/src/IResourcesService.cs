/*
 * Lists image folders and the images in one folder, each under an optional path.
 */
namespace Valnonex.Pandora.Contracts
{
    public interface IResourcesService
    {
        FolderInfo[] GetImagesFolders(string path = null);
        ResourceInfo[] GetFolderImages(string folder, string path = null);
    }
}
