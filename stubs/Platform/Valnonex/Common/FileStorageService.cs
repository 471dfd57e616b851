// Stand-in for the application platform: the file storage, over the storage service's files.
using System;
using System.IO;
using Valnonex.StorageService.Contracts;

namespace Valnonex.Common
{
    public class FileStorageService : IFileStorageService
    {
        private readonly IStorageService _storage;

        public FileStorageService(IStorageService storage)
        {
            _storage = storage;
        }

        public Stream Download(Guid fileId, ref string fileName)
        {
            Stream content = _storage.DownloadSelected(new[] { fileId }, out string name);
            fileName = name;
            return content;
        }
    }
}
