using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The user directories (Azure AD, LDAP, ...) with their sign-in and import settings.</summary>
    public interface IDirectoryRepository
    {
        /// <summary>Stores the directory and its directory service; returns both ids.</summary>
        (Guid directoryId, Guid serviceId) CreateDirectory(CreateDirectoryInfo data);

        /// <summary>Stores the Azure AD import configuration of the directory service; returns the connector configuration and its generic configuration ids.</summary>
        (Guid connectorConfigurationId, Guid genericConnectorConfigurationId) AddAadImportConfiguration(Guid serviceId, string tenantId, Guid serviceConnectionId, DirectoryImportSettings import);

        /// <summary>The sign-in settings of the tenant's first directory (null: none).</summary>
        DirectoryLoginSettings GetLoginSettings(string tenantId);

        /// <summary>The enabled sign-in settings by tenant.</summary>
        IDictionary<string, DirectoryLoginSettings> GetAllEnabledLoginSettings();

        Guid? GetFirstDirectoryIdByTenant(string tenant);
    }
}
