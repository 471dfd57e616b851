using Valnonex.Hosting.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    /// <summary>
    /// The services registered in the server's container.
    /// </summary>
    public class EngineProxyServiceProvider : IClientServiceProvider
    {
        public T GetService<T>() => ContainerFactory.Resolver.Get<T>();
    }
}
