/*
 * Manages service descriptions and the servers that host them. It looks up operations, services
 * and servers by id or name, adds and updates servers, and synchronizes service definitions from a
 * source or from a given collection.
 */
using Valnonex.Services.Description.Contracts.Operation;
using Valnonex.Services.Description.Contracts;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IServiceManager
    {
        OperationDescription GetOperationDescription(Guid id);
        OperationDescriptionProxy GetOperationDescriptionProxy(Guid id);
        OperationDescriptorEx GetOperation(Guid operationId);
        OperationDescriptorEx[] LoadScriptedOperations();
        OperationDescriptorEx LoadScriptedOperation(Guid id);
        OperationDescriptorEx[] LoadQueueProxyOperations();
        ServiceInfoEx GetService(Guid serviceId);
        Guid GetServiceId(Guid webServerId, string serviceName);
        ServiceUpdateInfo[] GetServicesInfo(string controllerName = null, string relativePath = null, string implementationType = null, bool save = false, bool delete = false);
        /// <summary>
        /// Server lookups, updates and source synchronization come in pairs, one keyed by Guid and
        /// one by server name.
        /// </summary>
        ServerInfo GetServer(Guid serverId);
        ServerInfo GetServer(string serverName);
        ServerInfo[] GetServers();
        void Update(Guid serverId, ServerInfo serverInfo);
        void Update(string serverName, ServerInfo serverInfo);
        void Add(ServerInfo serverInfo);
        ServiceUpdateInfo[] SynchronizeSource(Guid serverId, string implementationType, RequestInfo requestInfo, bool delete);
        ServiceUpdateInfo[] SynchronizeSource(string serverName, string implementationType, RequestInfo requestInfo, bool delete);
        /// <summary>
        /// Unlike SynchronizeSource, takes the service collection directly. deleteServices and
        /// isVirtual default to false.
        /// </summary>
        ServiceUpdateInfo[] SynchronizeServices(Guid serverId, IReadOnlyCollection<ServiceInfo> services, Pandora.Contracts.Help.ServiceSourceType sourceType, bool deleteOperations, bool deleteServices = false, bool isVirtual = false);
        /// <summary>
        /// Returns generated code examples as bytes for the given ids and URI.
        /// </summary>
        byte[] GenerateCodeExample(Guid[] ids, string uri);
    }
}
