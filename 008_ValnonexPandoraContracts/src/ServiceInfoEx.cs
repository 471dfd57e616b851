/*
 * Extends the service description with server, publication, source and worker details. FromBase
 * copies a ServiceInfo and fills the server fields from an optional ServerInfo, while RoutePrefix
 * is another name for the inherited Prefix.
 */
#nullable disable
using Valnonex.Pandora.Contracts.Help;
using Valnonex.Services.Description.Contracts;
using System;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class ServiceInfoEx : ServiceInfo
    {
        public long TimeStamp;

        public string BaseUrl { get; set; }

        public string ServerName { get; set; }

        public Guid WebServer { get; set; }

        public Guid ObjectId { get; set; }

        public bool IsPublished { get; set; }

        public ServiceSourceType SourceType { get; set; }

        public bool RunOnWorker { get; set; }

        /// <summary>The stored name of the prefix (column RoutePrefix).</summary>
        public string RoutePrefix
        {
            // Reads and writes Prefix directly, so setting either name changes both.
            get => this.Prefix;
            set => this.Prefix = value;
        }

        public static ServiceInfoEx FromBase(
            ServiceInfo service,
            ServerInfo server,
            ServiceSourceType sourceType)
        {
            // A null server leaves BaseUrl and ServerName null and WebServer Guid.Empty, while
            // service itself must be non-null. ObjectId, IsPublished, RunOnWorker and TimeStamp
            // are not set here.
            return new ServiceInfoEx()
            {
                BaseUrl = server?.BaseUrl,
                ServerName = server?.Name,
                WebServer = server == null ? Guid.Empty : server.Id,
                Name = service.Name,
                Id = service.Id,
                ImplementationType = service.ImplementationType,
                Documentation = service.Documentation,
                Operations = service.Operations,
                ImplementationAssembly = service.ImplementationAssembly,
                Prefix = service.Prefix,
                SourceType = sourceType
            };
        }
    }
}
