// Stand-in for the application platform.
using System;

namespace Valnonex.StorageService.Contracts.DataContracts
{
    /// <summary>Request for an upload address into a file storage.</summary>
    public class GetUploadUrlModel
    {
        public Guid StorageId { get; set; }
        public string FileName { get; set; }
    
        public bool IsValid() => StorageId != Guid.Empty && !string.IsNullOrEmpty(FileName);
    }
}
