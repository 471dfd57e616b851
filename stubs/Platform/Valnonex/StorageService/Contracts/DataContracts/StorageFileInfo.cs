// Stand-in for the application platform: the description of a file held by the storage service.
using System;

namespace Valnonex.StorageService.Contracts.DataContracts
{
    public class StorageFileInfo
    {
        public StorageFileInfo()
        {
        }

        /// <summary>A new file to be uploaded to a storage: new IDs, its name and storage from the model.</summary>
        public StorageFileInfo(GetUploadUrlModel model)
        {
            UniqueFileId = Guid.NewGuid();
            FileId = Guid.NewGuid();
            Name = model.FileName;
            StorageId = model.StorageId;
            UpdatedOn = DateTime.UtcNow;
        }

        public Guid UniqueFileId { get; set; }
        public Guid FileId { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Thumbnail { get; set; }
        public Guid ObjectId { get; set; }
        public Guid TypeId { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public bool Uploaded { get; set; }
        public long Size { get; set; }
        public Guid StorageId { get; set; }
        public Guid ProviderId { get; set; }
    }
}
