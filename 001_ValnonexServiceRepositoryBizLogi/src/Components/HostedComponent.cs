/*
 * Settable data describing a hosted component's identity, state, owning assembly and versions, in
 * the shape the IXamlComponentHostingAttributes contract requires.
 */
using System;
using Valnonex.ServiceModel.Hosting;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class HostedComponent : IXamlComponentHostingAttributes
    {
        public ComponentType Type { get; set; }
        public String Name { get; set; }
        public Guid Id { get; set; }
        public ComponentState ComponentState { get; set; }
        public Guid AssemblyId { get; set; }
        public HostedComponentVersion[] Versions { get; set; }
    }
}
