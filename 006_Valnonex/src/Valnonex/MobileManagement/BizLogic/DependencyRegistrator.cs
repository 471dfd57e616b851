/*
 * Registers MobileService as the singleton implementation of IMobileService.
 */
using Valnonex.Hosting.Contracts;
using talnerex.SPS.Contracts.AssetManager;

namespace Valnonex.MobileManagement.BizLogic
{
    internal class DependencyRegistrator : DependencyRegistratorBase, IDependencyRegistrator
    {
        public void Register(IDependencyContainer container, IDependencyResolver resolver)
        {
            // Only the container is used here; the resolver is not used.
            container.RegisterSingletonType<IMobileService, MobileService>(false);
        }
    }
}
