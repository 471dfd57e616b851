// Stand-in for the application platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>The route table of the host (in memory): operation ID to "METHOD path" and where it goes ("loopback" or the base URL).</summary>
    public class VirtualRouteProviderConfigurator : IVirtualRouteProviderConfigurator
    {
        private readonly ConcurrentDictionary<Guid, (string Route, string Target)> _routes = new ConcurrentDictionary<Guid, (string, string)>();

        public IReadOnlyDictionary<Guid, (string Route, string Target)> Routes => _routes;

        public void AddQueueProxyRoute(Guid operationId, string relativePath, Guid serviceObjId, string implementationType, string baseUrl, string serviceName,
            string actionName, string httpMethod, bool isLoopback, string requestContractJson = null, bool runOnWorker = false,
            bool responsePlainText = false, int? timeout = null) =>
            _routes[operationId] = (httpMethod + " " + relativePath, isLoopback ? "loopback" : runOnWorker ? "worker" : baseUrl);

        public void DeleteRoute(Guid operationId) => _routes.TryRemove(operationId, out _);
    }
}
