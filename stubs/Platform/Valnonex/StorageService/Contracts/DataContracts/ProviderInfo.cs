// Stand-in for the application platform: a storage provider and the storage it writes to.
using System;

namespace Valnonex.StorageService.Contracts.DataContracts
{
    public class ProviderInfo
    {
        public Guid ProviderId { get; set; }
        public Guid StorageId { get; set; }
        public string Name { get; set; }
    }
}
