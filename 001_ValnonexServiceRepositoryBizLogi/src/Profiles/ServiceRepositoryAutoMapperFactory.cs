/*
 * Building the factory registers the four service-repository profiles with the shared
 * AutomapperTypeAdapterRegistry. Create then returns a new AutomapperTypeAdapter on every call.
 */
using Valnonex.Common.DomainModel;
using Valnonex.Common.DomainModel.Adapter;
using Valnonex.ServiceRepository.Contracts.Components;
using AutoMapper;

namespace Valnonex.ServiceRepository.BizLogic.Profiles
{
    public class ServiceRepositoryAutoMapperFactory : ITypeAdapterFactory
    {
        public ServiceRepositoryAutoMapperFactory(IUserProvider userProvider)
        {
            // Registration happens in the constructor, so RegisterProfile is called again for all
            // four profiles each time the container builds this factory.
            AutomapperTypeAdapterRegistry.RegisterProfile(new BinaryComponentProfile());
            AutomapperTypeAdapterRegistry.RegisterProfile(new ComponentProfile());
            AutomapperTypeAdapterRegistry.RegisterProfile(new XamlComponentProfile());
            AutomapperTypeAdapterRegistry.RegisterProfile(new XamlComponentVersionProfile());
        }

        public ITypeAdapter Create()
        {
            return new AutomapperTypeAdapter();
        }
    }
}
