/*
 * Declares the handling of repository categories. Reading, an existence check and deletion go by
 * id, while creation and update take a whole RepositoryCategory object, and creation returns a
 * Guid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IRepositoryManagementService
    {
        RepositoryCategory GetCategory(Guid categoryId);
        Guid CreateCategory(RepositoryCategory category);
        bool HasCategory(Guid categoryId);
        void DeleteCategory(Guid categoryId);
        void UpdateCategory(RepositoryCategory category);
    }
}
