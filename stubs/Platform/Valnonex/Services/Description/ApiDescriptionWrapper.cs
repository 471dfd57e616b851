// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description
{
    /// <summary>One discovered web API action: its route, HTTP method and implementing type.</summary>
    public class ApiDescriptionWrapper
    {
        public string ImplementationType { get; set; }
        public string ServiceName { get; set; }
        public string ActionName { get; set; }
        public string RouteTemplate { get; set; }
        public string RelativePath { get; set; }
        public string HttpMethod { get; set; }
    }
}
