/*
 * Declares the WCF service contract of the Core Service and a ClientBase proxy that implements it
 * by passing each request unchanged to the channel and returning its reply. ConfigurationName
 * names the contract in client configuration, but the constructor here takes the binding and
 * address directly. Each call is synchronous and blocks until the service answers, a fault arrives
 * or the binding's send timeout throws.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Valnonex.UEMConsole.Common.EmpirumCoreService
{
    /// <summary>
    /// The Core Service operations the module calls.
    /// </summary>
    [ServiceContract(Namespace = CoreServiceNamespace.Value, ConfigurationName = "EmpirumCoreService.ICoreService")]
    public interface ICoreService
    {
        /// <summary>
        /// With no Name or Action set, the method name is the operation name and part of the
        /// default action, so renaming a method or the interface changes what the service receives.
        /// </summary>
        [OperationContract]
        string GetClientToken(TokenRequest request);

        [OperationContract]
        GetClientIDResponse GetClientID(GetClientIDRequest request);

        [OperationContract]
        CoreFilterResponse GetObject(CoreFilterRequest request);

        [OperationContract]
        CoreResponse CreateObject(CoreRequest request);

        [OperationContract]
        CoreResponse UpdateObject(CoreRequest request);

        [OperationContract]
        CoreFilterResponse DeleteObject(CoreFilterRequest request);

        /// <summary>
        /// Assign and unassign share the CoreAssignmentRequest type; GetObject and DeleteObject
        /// likewise share the filter request and response types.
        /// </summary>
        [OperationContract]
        CoreResponse AssignObjectsToTarget(CoreAssignmentRequest request);

        [OperationContract]
        CoreResponse UnassignObjectsFromTarget(CoreAssignmentRequest request);

        [OperationContract]
        CoreResponse PerformAction(ActionCoreRequest request);

        [OperationContract]
        DistributionOptionResponse SetDistributionOptions(DistributionOptionRequest request);
    }

    /// <summary>
    /// WCF proxy of the Core Service.
    /// </summary>
    public class CoreServiceClient : ClientBase<ICoreService>, ICoreService
    {
        /// <summary>
        /// A call that fails with a communication error leaves this client Faulted; it then has to
        /// be aborted and a new one created, since later calls on it throw.
        /// </summary>
        public CoreServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public string GetClientToken(TokenRequest request) { return Channel.GetClientToken(request); }

        public GetClientIDResponse GetClientID(GetClientIDRequest request) { return Channel.GetClientID(request); }

        public CoreFilterResponse GetObject(CoreFilterRequest request) { return Channel.GetObject(request); }

        public CoreResponse CreateObject(CoreRequest request) { return Channel.CreateObject(request); }

        public CoreResponse UpdateObject(CoreRequest request) { return Channel.UpdateObject(request); }

        public CoreFilterResponse DeleteObject(CoreFilterRequest request) { return Channel.DeleteObject(request); }

        public CoreResponse AssignObjectsToTarget(CoreAssignmentRequest request) { return Channel.AssignObjectsToTarget(request); }

        public CoreResponse UnassignObjectsFromTarget(CoreAssignmentRequest request) { return Channel.UnassignObjectsFromTarget(request); }

        public CoreResponse PerformAction(ActionCoreRequest request) { return Channel.PerformAction(request); }

        public DistributionOptionResponse SetDistributionOptions(DistributionOptionRequest request) { return Channel.SetDistributionOptions(request); }
    }
}
