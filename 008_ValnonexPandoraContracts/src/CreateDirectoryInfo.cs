using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Request to create a directory. The Nt4 fields apply only when DirectoryType is Nt4.
    /// </summary>
    public class CreateDirectoryInfo
    {
        public DirectoryType DirectoryType { get; set; }

        public string Name { get; set; }

        public string TenantId { get; set; }

        /// <summary>
        /// Not nullable, so an omitted value arrives as Guid.Empty rather than null.
        /// </summary>
        public Guid ScopeId { get; set; }

        /// <summary>
        /// Only for 'Nt4'.
        /// </summary>
        public string Nt4DomainName { get; set; }

        /// <summary>
        /// Only for 'Nt4'.
        /// </summary>
        public string DomainController { get; set; }

        /// <summary>
        /// Only for 'Nt4'.
        /// </summary>
        public string BackupDomainController { get; set; }

        /// <summary>
        /// Login and Import may be null when the client does not send them.
        /// </summary>
        public DirectoryLoginSettings Login { get; set; }

        public DirectoryImportSettings Import { get; set; }
    }
}
