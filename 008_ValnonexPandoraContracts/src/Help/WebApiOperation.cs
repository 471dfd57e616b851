/*
 * Describes one Web API operation: its id and name, the owning service, the route template, the
 * HTTP method and the CLR type of the service.
 */
using System;

namespace Valnonex.Pandora.Contracts.Help
{
    public class WebApiOperation
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid ServiceId { get; set; }
        public string ServiceName { get; set; }
        public string RouteTemplate { get; set; }
        public HttpMethod HttpMethod { get; set; }
        public Type ServiceType { get; set; }
    }
}
