// Stand-in for the application platform: the blob storage files are copied to.
namespace Valnonex.Blob.Contracts
{
    public interface IBlobService
    {
        /// <summary>True when a blob storage is configured.</summary>
        bool IsBlobUrlValid();

        /// <summary>Copies a local file to the blob storage.</summary>
        void UploadToBlob(string filePath);
    }
}
