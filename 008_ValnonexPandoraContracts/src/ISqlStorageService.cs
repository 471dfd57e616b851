/*
 * Produces a file id for an upload URL from its request model.
 */
using Valnonex.StorageService.Contracts.DataContracts;
using System;


namespace Valnonex.Pandora.Contracts
{
    public interface ISqlStorageService
    {
        Guid GenerateFileIdForUploadUrl(GetUploadUrlModel getUploadUrlModel);
    }

}
