/*
 * Stores directory configurations and their import settings with parameterised SQL, and reads
 * login settings back by tenant. Creating a directory mints both its row ID and a ServiceID, and
 * AddAadImportConfiguration takes such a service id to link a new import row to it. All reads go
 * through Directories, which orders rows by Created then ID, so the first row for a tenant is its
 * oldest directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Directories in table PDRDirectory (ID, ServiceID, Name, DirectoryType, TenantId, ScopeId, Nt4DomainName,
    /// DomainController, BackupDomainController, LoginEnabled, EntityId, IdentityProviderUrl, Certificate, Created)
    /// and their imports in PDRDirectoryImport (ID, GenericConfigurationID, ServiceID, TenantId, ServiceConnectionID,
    /// EnableImport, ImportUsers, ImportGroups, UserFilter, GroupFilter).
    /// </summary>
    public class DirectoryRepository : RepositoryBase, IDirectoryRepository
    {
        public DirectoryRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// Both ids are new random Guids returned to the caller. Without Login, LoginEnabled is
        /// stored as false and the login columns as null; the type is stored as its integer value
        /// and Created as the current UTC time.
        /// </summary>
        public (Guid directoryId, Guid serviceId) CreateDirectory(CreateDirectoryInfo data)
        {
            Guid directoryId = Guid.NewGuid(), serviceId = Guid.NewGuid();
            var login = data.Login;
            Sql("INSERT INTO PDRDirectory (ID, ServiceID, Name, DirectoryType, TenantId, ScopeId, Nt4DomainName, DomainController, BackupDomainController, LoginEnabled, EntityId, IdentityProviderUrl, Certificate, Created) " +
                "VALUES (@id, @service, @name, @type, @tenant, @scope, @nt4, @dc, @bdc, @enabled, @entity, @url, @certificate, @created)",
                ("@id", directoryId), ("@service", serviceId), ("@name", data.Name), ("@type", (int)data.DirectoryType), ("@tenant", data.TenantId), ("@scope", data.ScopeId),
                ("@nt4", data.Nt4DomainName), ("@dc", data.DomainController), ("@bdc", data.BackupDomainController), ("@enabled", login?.Enabled ?? false),
                ("@entity", login?.EntityId), ("@url", login?.IdentityProviderUrl), ("@certificate", login?.Certificate), ("@created", DateTime.UtcNow));
            return (directoryId, serviceId);
        }

        /// <summary>
        /// Returns the import row's ID and its GenericConfigurationID, both new random Guids, in
        /// that order. import is read without a null check, so it must be given.
        /// </summary>
        public (Guid connectorConfigurationId, Guid genericConnectorConfigurationId) AddAadImportConfiguration(Guid serviceId, string tenantId, Guid serviceConnectionId, DirectoryImportSettings import)
        {
            Guid id = Guid.NewGuid(), genericId = Guid.NewGuid();
            Sql("INSERT INTO PDRDirectoryImport (ID, GenericConfigurationID, ServiceID, TenantId, ServiceConnectionID, EnableImport, ImportUsers, ImportGroups, UserFilter, GroupFilter) " +
                "VALUES (@id, @generic, @service, @tenant, @connection, @enable, @users, @groups, @userFilter, @groupFilter)",
                ("@id", id), ("@generic", genericId), ("@service", serviceId), ("@tenant", tenantId), ("@connection", serviceConnectionId), ("@enable", import.EnableImport),
                ("@users", import.ImportUsers), ("@groups", import.ImportGroups), ("@userFilter", import.UserFilter), ("@groupFilter", import.GroupFilter));
            return (id, genericId);
        }

        /// <summary>
        /// Settings of the tenant's oldest directory, or null when the tenant has none.
        /// </summary>
        public DirectoryLoginSettings GetLoginSettings(string tenantId) =>
            Directories("TenantId = @tenant", ("@tenant", tenantId)).Select(ToLogin).FirstOrDefault();

        /// <summary>
        /// Only login-enabled rows with a tenant are read. The dictionary ignores case, and because
        /// rows come oldest first, the oldest directory wins when tenant ids differ only by case or
        /// repeat.
        /// </summary>
        public IDictionary<string, DirectoryLoginSettings> GetAllEnabledLoginSettings()
        {
            var result = new Dictionary<string, DirectoryLoginSettings>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in Directories("LoginEnabled = 1 AND TenantId IS NOT NULL"))
                if (!result.ContainsKey((string)row["TenantId"])) result.Add((string)row["TenantId"], ToLogin(row));
            return result;
        }

        /// <summary>
        /// The cast to Guid? makes FirstOrDefault return null instead of Guid.Empty when the tenant
        /// has no directory.
        /// </summary>
        public Guid? GetFirstDirectoryIdByTenant(string tenant) =>
            Directories("TenantId = @tenant", ("@tenant", tenant)).Select(r => (Guid?)(Guid)r["ID"]).FirstOrDefault();

        /// <summary>
        /// where is appended to the SQL as text, so callers pass values only through the
        /// parameters.
        /// </summary>
        private IEnumerable<DataRow> Directories(string where, params (string Name, object Value)[] parameters) =>
            Sql("SELECT * FROM PDRDirectory WHERE " + where + " ORDER BY Created, ID", parameters).Rows.Cast<DataRow>();

        /// <summary>
        /// A DBNull LoginEnabled counts as false; the text columns become null when they hold
        /// DBNull.
        /// </summary>
        private static DirectoryLoginSettings ToLogin(DataRow row) => new DirectoryLoginSettings
        {
            Enabled = !row.IsNull("LoginEnabled") && Convert.ToBoolean(row["LoginEnabled"]),
            TenantId = row["TenantId"] as string,
            EntityId = row["EntityId"] as string,
            IdentityProviderUrl = row["IdentityProviderUrl"] as string,
            Certificate = row["Certificate"] as string,
        };
    }
}
