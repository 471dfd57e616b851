// Stand-in for the application platform: static access to the host's resolver.
using Valnonex.Hosting.Contracts;

namespace Valnonex.Hosting.Contracts.DependencyResolver
{
    public sealed class ServiceLocator
    {
        public static ServiceLocator Current { get; } = new ServiceLocator();

        public T GetInstance<T>() => ContainerFactory.Resolver.Get<T>();

        public T GetInstance<T>(string name) => ContainerFactory.Resolver.Get<T>(name);
    }
}
