/*
 * Plain data holder describing one component version for hosting, serving both the version and
 * component hosting attribute interfaces; IsLatestVersion is derived from Order, with Order zero
 * marking the newest version.
 */
using Valnonex.ServiceModel.Hosting;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class HostedComponentVersion : IXamlComponentVersionHostingAttributes, IXamlComponentHostingAttributes
    {
        public string Name { get; set; }
        public ComponentType Type { get; set; }
        public Guid Id { get; set; }
        
        public Version Version { get; set; }
        public string Content { get; set; }
		public bool IsLatestVersion => Order == 0;

        public int Order { get; set; }
    }
}
