/*
 * Picks the web API explorer for a request. It uses the default explorer when that explorer knows
 * the type. Otherwise it uses the explorer registered as "Queue", with the service's
 * implementation assembly and a true flag, based on the repository's service record.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Help
{
    internal class WebApiExplorerFactory: IWebApiExplorerFactory
    {
        private readonly IDependencyResolver _resolver;
        public WebApiExplorerFactory(IDependencyResolver resolver) => _resolver = resolver;

        public (IWebApiExplorer webApiExplorer, string implementationAssembly, bool runOnQeue) Create(
            string controllerName = null,
            string relativePath = null,
            string implementationType = null)
        {
            var webApiExplorer = _resolver.Get<IWebApiExplorer>();

            // A type the default explorer knows stays local unless its service record sets
            // RunOnWorker.
            if (webApiExplorer.TypeExist(controllerName, relativePath, 
                implementationType, null))
            {
                if (!string.IsNullOrEmpty(implementationType) && 
                    GetServiceInfo(implementationType, out var serviceInfo) &&
                    serviceInfo.RunOnWorker)
                {
                    return (_resolver.Get<IWebApiExplorer>("Queue"), serviceInfo.ImplementationAssembly, true);
                }

                return (webApiExplorer: webApiExplorer, null, false);
            }

            // A type the default explorer doesn't know must have a service record; otherwise
            // Create throws.
            if (!GetServiceInfo(implementationType, out var serviceInfo_o))
                throw new ArgumentException($"Service with ImplementationType '{implementationType}' not found");

            return (_resolver.Get<IWebApiExplorer>("Queue"), serviceInfo_o.ImplementationAssembly, true);
        }

        private bool GetServiceInfo(string implementationType, out ServiceInfoEx service)
        {
            var serviceRepository = _resolver.Get<IServiceRepository>();
            // Single quotes are doubled to keep the value one SQL literal. A null type becomes an
            // empty string. Only services with no WebServer match, and the first one wins.
            service = serviceRepository.GetServices(
                "WebServer IS NULL AND ImplementationType = '" + implementationType?.Replace("'", "''") + "'"
                ).FirstOrDefault();
            return service != null;
        }
    }
}
