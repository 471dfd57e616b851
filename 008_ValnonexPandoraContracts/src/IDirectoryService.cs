/*
 * Manages directories: creating one, validating import settings, and reading login settings for
 * one tenant or for every enabled setting, keyed by string.
 */
using Valnonex.Pandora.Contracts.Directory;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IDirectoryService
    {
        CreateDirectoryResponse CreateDirectory(CreateDirectoryInfo data);
        ValidateDirectoryImportResponse ValidateImportSettings(DirectoryImportSettings importSettings);
        DirectoryLoginSettings GetLoginSettings(string tenantId);
        IDictionary<string, DirectoryLoginSettings> GetAllEnabledLoginSettings();
        Guid? GetFirstDirectoryIdByTenant(string tenant);
    }
}
