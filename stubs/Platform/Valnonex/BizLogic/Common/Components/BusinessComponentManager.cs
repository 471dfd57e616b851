// Stand-in for the application platform: access to the host's components (the process-wide container).
using Valnonex.Hosting.Contracts;

namespace Valnonex.BizLogic.Common.Components
{
    public class BusinessComponentManager
    {
        public static BusinessComponentManager Instance { get; } = new BusinessComponentManager();

        /// <summary>The container's registration of T; the resolver and the container resolve to the host's own.</summary>
        public T GetInstance<T>()
        {
            if (typeof(T) == typeof(IDependencyResolver)) return (T)ContainerFactory.Resolver;
            if (typeof(T) == typeof(IDependencyContainer)) return (T)ContainerFactory.Container;
            return ContainerFactory.Resolver.Get<T>();
        }
    }
}
