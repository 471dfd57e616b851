/*
 * Holds a created directory's id plus an optional connector configuration id and type.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public class CreateDirectoryResponse
    {
        public Guid DirectoryId { get; set; }

        public Guid? ConnectorConfigurationId { get; set; }
        
        public string ConnectorConfigurationType { get; set; }
    }
}
