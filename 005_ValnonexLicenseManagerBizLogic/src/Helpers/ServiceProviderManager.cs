/*
 * Returns services from ServiceProvider when one has been assigned, and otherwise from a shared
 * EngineProxyServiceProvider created at type initialization.
 */
using System.Diagnostics.CodeAnalysis;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    [ExcludeFromCodeCoverage]
    public static class ServiceProviderManager
    {
        /// <summary>
        /// Setting this back to null restores the default provider.
        /// </summary>
        public static IClientServiceProvider ServiceProvider { get; set; }

        public static T GetService<T>()
        {
            if(ServiceProvider != null)
            {
                return ServiceProvider.GetService<T>();
            }

            return _default.GetService<T>();
        }

        private static IClientServiceProvider _default = new EngineProxyServiceProvider();
    }
}
