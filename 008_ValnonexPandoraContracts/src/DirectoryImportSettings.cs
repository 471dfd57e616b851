using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// The obsolete credential properties stay on the contract so that older payloads still
    /// deserialize.
    /// </summary>
    public class DirectoryImportSettings
    {
        /// <summary>
        /// Obsolete, do not use.
        /// </summary>
        [Obsolete]
        public string ClientId { get; set; }

        /// <summary>
        /// Obsolete, do not use.
        /// </summary>
        [Obsolete]
        public string Secret { get; set; }

        /// <summary>
        /// Obsolete, do not use.
        /// </summary>
        [Obsolete]
        public string Account { get; set; }

        /// <summary>
        /// Obsolete, do not use.
        /// </summary>
        [Obsolete]
        public string Password { get; set; }

        /// <summary>
        /// Stored as a plain string; nothing here checks that it names an existing connection.
        /// </summary>
        public string ServiceConnectionId { get; set; }

        /// <summary>
        /// The three import flags are independent, and nothing here forces ImportUsers or
        /// ImportGroups off when EnableImport is false.
        /// </summary>
        public bool EnableImport { get; set; }
        
        public bool ImportUsers { get; set; }
        
        public bool ImportGroups { get; set; }

        /// <summary>
        /// Filters are passed through as raw strings; their syntax is not checked here.
        /// </summary>
        public string UserFilter { get; set; }
        
        public string GroupFilter { get; set; }
    }
}
