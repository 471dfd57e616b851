// Stand-in for CommonServiceLocator 1.3 (Microsoft.Practices.ServiceLocation), which no registry serves; it resolves from the platform container.
using Valnonex.Hosting.Contracts;
namespace Microsoft.Practices.ServiceLocation
{
    public sealed class ServiceLocator
    {
        public static ServiceLocator Current { get; } = new ServiceLocator();

        public T GetInstance<T>() => ContainerFactory.Resolver.Get<T>();
    }
}
