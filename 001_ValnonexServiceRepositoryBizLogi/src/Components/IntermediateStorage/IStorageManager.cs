/*
 * A StorageObject repository that also returns the objects stored for one user id.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage
{
    public interface IStorageManager: IRepository<StorageObject>
    {
        StorageObject[] GetUserComponents(Guid userId);
    }
}
