using Valnonex.Hosting.Contracts;
using Valnonex.StorageService.Contracts;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>Services of the hosting application server the toolkit uses.</summary>
    public static class HostingUtils
    {
        private static IStorageService _localStorageService;

        /// <summary>The storage service registered in the container, else the server's local one.</summary>
        public static IStorageService LocalStorageService
        {
            get
            {
                var resolver = ContainerFactory.Resolver;
                if (resolver != null && resolver.IsRegistered<IStorageService>()) return resolver.Get<IStorageService>();
                return _localStorageService ?? (_localStorageService = new StorageService.BizLogic.StorageService());
            }
        }
    }
}
