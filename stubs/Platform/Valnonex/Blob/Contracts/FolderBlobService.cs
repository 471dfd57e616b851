// Stand-in for the application platform: blob storage as a local folder (setting BlobFolder; none: no blob storage).
using System;
using System.IO;

namespace Valnonex.Blob.Contracts
{
    public class FolderBlobService : IBlobService
    {
        private static string Folder => Stubs.StubSettings.Get("BlobFolder");

        public bool IsBlobUrlValid() => !string.IsNullOrEmpty(Folder);

        public void UploadToBlob(string filePath)
        {
            if (!IsBlobUrlValid()) throw new InvalidOperationException("No blob storage is configured.");
            Directory.CreateDirectory(Folder);
            File.Copy(filePath, Path.Combine(Folder, Path.GetFileName(filePath)), true);
        }
    }
}
