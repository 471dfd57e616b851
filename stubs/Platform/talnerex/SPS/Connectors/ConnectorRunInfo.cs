// Stand-in for the application platform: the connector configuration and its password handed to a connector run.
using System;
using talnerex.SPS.Security;

namespace talnerex.SPS.Connectors
{
    public class ConnectorRunInfo
    {
        public Guid ConfigurationId { get; set; }
        public SecureData Password { get; set; }
    }
}
