// Stand-in for the application platform: the storage service that keeps the files attached to objects.
using System;
using System.IO;
using Valnonex.StorageService.Contracts.DataContracts;

namespace Valnonex.StorageService.Contracts
{
    public interface IStorageService
    {
        /// <summary>The storage provider for files of an object type (a named storage, or the default).</summary>
        ProviderInfo GetProvider(Guid typeId, string storageName = null);

        /// <summary>Stores the content of a file under info.FileId.</summary>
        void Upload(StorageFileInfo info, Stream content);

        /// <summary>The content of one file (its name in name), or of several as one zip archive.</summary>
        Stream DownloadSelected(Guid[] fileIds, out string name);

        void DeleteFile(Guid fileId);

        /// <summary>The files stored for an object whose names contain the filter (empty filter: all).</summary>
        StorageFileInfo[] GetFiles(Guid objectId, string filter);

        /// <summary>The descriptions of stored files; throws when one of them has no content.</summary>
        StorageFileInfo[] GetFiles(Guid[] fileIds);

        /// <summary>Marks the upload with this unique file ID as complete.</summary>
        void FinishUploading(Guid uniqueFileId);

        /// <summary>Stores the description of a file (no content yet).</summary>
        void SaveFileInfo(StorageFileInfo info);
    }
}
