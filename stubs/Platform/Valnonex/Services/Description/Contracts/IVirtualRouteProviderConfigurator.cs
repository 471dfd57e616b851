// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>The web host's routes of scripted and proxied operations, added and removed while it runs.</summary>
    public interface IVirtualRouteProviderConfigurator
    {
        /// <summary>Routes relativePath (httpMethod) to the operation: run in process (loopback) or forwarded to baseUrl / a worker.</summary>
        void AddQueueProxyRoute(Guid operationId, string relativePath, Guid serviceObjId, string implementationType, string baseUrl, string serviceName,
            string actionName, string httpMethod, bool isLoopback, string requestContractJson = null, bool runOnWorker = false,
            bool responsePlainText = false, int? timeout = null);

        void DeleteRoute(Guid operationId);
    }
}
