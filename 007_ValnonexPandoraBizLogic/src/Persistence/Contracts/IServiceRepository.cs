using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>
    /// Stored web services (PLSLServiceTypeWebAPI, class PLSLServiceClassBase). A service's Id is its
    /// fragment ID (what operations name in their Service column), ObjectId its object ID.
    /// </summary>
    public interface IServiceRepository
    {
        /// <summary>The service with this ID (fragment or object ID), without operations; null when there is none.</summary>
        ServiceInfoEx Get(Guid serviceId);

        /// <summary>The ID of the service of this name on the web server (Guid.Empty: no server); Guid.Empty when there is none.</summary>
        Guid GetServiceId(Guid webServerId, string serviceName);

        /// <summary>The services where the condition (over PLSLServiceClassBase) holds.</summary>
        ServiceInfoEx[] GetServices(string whereExpression);

        /// <summary>The services whose TimeStamp is greater than the one given (ObjectId, IsPublished and TimeStamp set).</summary>
        IEnumerable<ServiceInfoEx> GetServicesWithUpdatedIsPublished(long timeStamp);

        /// <summary>Stores a new service (fragment ID = service.Id) and returns its object ID.</summary>
        Guid Add(ServiceInfoEx service);

        /// <summary>Writes name, prefix, documentation, implementation and web server of the stored service (by ObjectId).</summary>
        void Update(ServiceInfoEx service);

        /// <summary>Deletes the service object.</summary>
        void Delete(Guid objectId);
    }
}
