/*
 * Extends the repository component with two string members, ImplementationAssembly and
 * ImplementationType, both marked for data contract serialization.
 */
using System.Runtime.Serialization;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.ServiceContracts.PersistenceService;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    [DataContract]
    public class BinaryComponent : RepositoryComponent
    {
        [DataMember] public string ImplementationAssembly { get; set; }
        [DataMember] public string ImplementationType { get; set; }
    }
}
