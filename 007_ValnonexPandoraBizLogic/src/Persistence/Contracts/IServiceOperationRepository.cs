using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>
    /// Stored web service operations (PLSLWebServiceOperationType, class PLSLWebServiceOperation). An
    /// operation's Id is its object ID; its route template is relative to its service's prefix.
    /// </summary>
    public interface IServiceOperationRepository
    {
        /// <summary>The operation (object or fragment ID) with its service's name, type and relative path; null when there is none.</summary>
        OperationDescriptorEx Get(Guid id);

        /// <summary>The operations where the condition (over PLSLWebServiceOperation) holds.</summary>
        OperationDescriptorEx[] GetOperations(string whereExpression);

        /// <summary>The operations of a service (its fragment ID).</summary>
        OperationDescriptorEx[] GetOperations(Guid serviceId);

        /// <summary>Every operation with its service's publishing state and time stamp.</summary>
        IEnumerable<OperationDescriptorEx> LoadOperations();

        /// <summary>Fills the hosting details of an operation: base URL, worker flag, request contract text, timeout.</summary>
        void LoadOperation(OperationDescriptorEx operation);

        /// <summary>The operations served through a proxy route (services on a web server or run on a worker), hosting details loaded.</summary>
        OperationDescriptorEx[] LoadQueueProxyOperation();

        /// <summary>Stores a new operation of the service (route relative to the service prefix) with its audience.</summary>
        ServiceOperationRecord Add(OperationDescriptor operation, ServiceInfo service);

        /// <summary>Writes name, route, method, contracts, documentation, supported operation and visibility (operation.Id: object ID).</summary>
        void Update(OperationDescriptor operation);

        /// <summary>Deletes the operation object.</summary>
        void Delete(Guid id);
    }
}
