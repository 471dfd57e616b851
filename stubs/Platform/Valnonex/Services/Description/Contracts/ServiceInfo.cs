// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>A described web service and its operations.</summary>
    public class ServiceInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImplementationType { get; set; }
        public string ImplementationAssembly { get; set; }
        public string Documentation { get; set; }
        public string Prefix { get; set; }
        public OperationDescriptor[] Operations { get; set; }
    }
}
