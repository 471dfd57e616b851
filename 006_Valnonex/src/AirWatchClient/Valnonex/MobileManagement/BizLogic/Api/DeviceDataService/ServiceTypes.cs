// Client types of the AirWatch device data service (5.17) that the generated contract names: only what the callers use.
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService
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

    [DataContract(Name = "DeviceGpsDataSearchCriteria", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceGpsDataSearchCriteria
    {
    }

    [DataContract(Name = "ProvisioningProfileSummary", Namespace = "www.air-watch.com/services/entitytransport")]
    public class ProvisioningProfileSummary
    {
    }

    [DataContract(Name = "DeviceConfigurationProfileSamples", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceConfigurationProfileSamples
    {
    }

    [DataContract(Name = "DeviceCertificateSamples", Namespace = "www.air-watch.com/services/entitytransport/Device")]
    public class DeviceCertificateSamples
    {
    }

    [DataContract(Name = "ComplianceSummary", Namespace = "www.air-watch.com/services/entitytransport/Device")]
    public class ComplianceSummary
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class DeviceDataServiceClient : ClientBase<IDeviceDataService>
    {
        public DeviceDataServiceClient() { }

        public DeviceDataServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ApplicationOverviewTransport[] LoadDeviceApplicationList(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.LoadDeviceApplicationList(deviceEntity, operationContext);
    }
}
