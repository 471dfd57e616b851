// Client types of the AirWatch device service (6.1) that the generated contract names: only what the callers use.
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [DataContract(Name = "AWOperationContext", Namespace = "www.air-watch.com/services/entitytransport")]
    public class AWOperationContext
    {
        [DataMember(IsRequired = true)] public ServiceIdentity Identity { get; set; }
    }

    [DataContract(Name = "ServiceIdentity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class ServiceIdentity
    {
        [DataMember(IsRequired = true)] public string Name { get; set; }
    }

    [DataContract(Name = "CallContextException", Namespace = "www.air-watch.com/services/entitytransport/exceptions")]
    public class CallContextException
    {
        [DataMember(IsRequired = true)] public System.Guid Identifier { get; set; }
        [DataMember(IsRequired = true)] public string Message { get; set; }
        [DataMember(IsRequired = true)] public string OperationName { get; set; }
        [DataMember(IsRequired = true)] public string ServiceName { get; set; }
    }

    [DataContract(Name = "AirWatchServiceException", Namespace = "www.air-watch.com/services/exceptions")]
    [KnownType(typeof(AirWatchLoggedServiceException))]
    public class AirWatchServiceException
    {
        [DataMember(IsRequired = true)] public int ErrorCode { get; set; }
        [DataMember(IsRequired = true)] public string Message { get; set; }
    }

    [DataContract(Name = "AirWatchLoggedServiceException", Namespace = "www.air-watch.com/services/exceptions")]
    public class AirWatchLoggedServiceException : AirWatchServiceException
    {
        [DataMember(IsRequired = true)] public System.Guid Identifier { get; set; }
    }

    [DataContract(Name = "EntityKey", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityKey
    {
        [DataMember(IsRequired = true)] public int Value { get; set; }
    }

    [DataContract(Name = "EntityReference", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityReference
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember(IsRequired = true)] public string Name { get; set; }
    }

    [DataContract(Name = "DeviceEntity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceEntity
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public EntityKey DeviceType { get; set; }
        [DataMember] public string ActivationCode { get; set; }
        [DataMember] public string PhoneNumber { get; set; }
        [DataMember] public string MessageBody { get; set; }
    }

    [DataContract(Name = "DeviceSearchCriteria", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceSearchCriteria
    {
        [DataMember] public EntityKey Id { get; set; }
        [DataMember] public bool ExactMatch { get; set; }
        [DataMember] public string FriendlyName { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public byte[] DeviceUID { get; set; }
    }

    [DataContract(Name = "DeviceSearchResult", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceSearchResult
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string FriendlyName { get; set; }
        [DataMember] public string AssetNumber { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string DeviceCategory { get; set; }
        [DataMember] public bool IsCompromised { get; set; }
        [DataMember] public EntityReference LocationReference { get; set; }
        [DataMember] public string PhoneNumber { get; set; }
    }

    [DataContract(Name = "DeviceDashboardSummary", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceDashboardSummary
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
    }

    [DataContract(Name = "SendMessageRequest", Namespace = "www.air-watch.com/services/entitytransport/device")]
    public class SendMessageRequest
    {
        [DataMember(IsRequired = true)] public DeviceEntity Device { get; set; }
        [DataMember(IsRequired = true)] public MessageFormat Format { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class DeviceServiceClient : ClientBase<IDeviceService>
    {
        public DeviceServiceClient() { }

        public DeviceServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public DeviceSearchResult[] Search(DeviceSearchCriteria searchCriteria, AWOperationContext operationContext) => Channel.Search(searchCriteria, operationContext);

        public bool LockDevice(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.LockDevice(deviceEntity, operationContext);

        public bool ClearPasscode(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.ClearPasscode(deviceEntity, operationContext);

        public bool DeviceWipe(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.DeviceWipe(deviceEntity, operationContext);

        public bool UnenrollDevice(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.UnenrollDevice(deviceEntity, operationContext);

        public bool SendMessage(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.SendMessage(deviceEntity, operationContext);
    }
}
