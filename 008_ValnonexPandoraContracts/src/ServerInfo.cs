/*
 * Plain data describing a server: id, name, description, optional connection id, base, meta-info
 * and proxy URLs, and whether synchronization is allowed.
 */
#nullable disable
using System;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class ServerInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid? ConnectionId { get; set; }

        public string BaseUrl { get; set; }

        public string MetaInfoUrl { get; set; }

        public bool AllowSynchronization { get; set; }

        public string ProxyBaseUrl { get; set; }
    }
}
