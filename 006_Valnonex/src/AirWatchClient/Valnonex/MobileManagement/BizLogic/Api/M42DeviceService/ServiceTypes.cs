// Client types of the AirWatch device import service (5.17) that the generated contract names: only what the callers use.
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService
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

    [DataContract(Name = "BaseEntity", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class BaseEntity : System.ComponentModel.INotifyPropertyChanged
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    [DataContract(Name = "EntityReference", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityReference : BaseEntity
    {
        [DataMember(IsRequired = true)] public string Name { get; set; }
    }

    [DataContract(Name = "ConcurrentEntityReference", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class ConcurrentEntityReference : EntityReference
    {
    }

    [DataContract(Name = "DeviceCategoryList", Namespace = "www.air-watch.com/services/entitytransport/picklistitem")]
    public class DeviceCategoryList : BaseEntity
    {
        [DataMember] public string Text { get; set; }
    }

    [DataContract(Name = "MobileDeviceFilterEntry", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class MobileDeviceFilterEntry
    {
        [DataMember] public string[] Usernames { get; set; }
        [DataMember] public int[] LocationGroupsIds { get; set; }
    }

    [DataContract(Name = "MobileDeviceEntity", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class MobileDeviceEntity
    {
        [DataMember(IsRequired = true)] public int Id { get; set; }
        [DataMember] public string FriendlyName { get; set; }
        [DataMember] public bool IsCompromised { get; set; }
        [DataMember] public System.DateTime LastPingDate { get; set; }
        [DataMember] public string ModelName { get; set; }
        [DataMember] public string OSVersion { get; set; }
        [DataMember] public string OwnershipAbbr { get; set; }
        [DataMember] public string PasscodePresent { get; set; }
        [DataMember] public string PhoneNumber { get; set; }
        [DataMember] public string PlatformName { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public string ActivationCode { get; set; }
        [DataMember] public string AssetNumber { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string IMEA { get; set; }
        [DataMember] public bool IsEnrolled { get; set; }
        [DataMember] public EntityKey DeviceLocationGroupID { get; set; }
        [DataMember] public string DeviceLocationGroupName { get; set; }
        [DataMember] public string LocationName { get; set; }
        [DataMember] public string OEMInfo { get; set; }
        [DataMember] public string OwnerEmailAddress { get; set; }
        [DataMember] public string OwnerFirstName { get; set; }
        [DataMember] public string OwnerLastName { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public string DeviceTypeText { get; set; }
        [DataMember] public int DeviceTypeValue { get; set; }
    }

    [DataContract(Name = "ProfileLookupValue", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class ProfileLookupValue
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(Name = "ConfigurationProfileSample", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class ConfigurationProfileSample
    {
        [DataMember(IsRequired = true)] public EntityKey ManagedProfileId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public int Version { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public bool RemovalDisallowed { get; set; }
        [DataMember] public bool IsManaged { get; set; }
    }

    [DataContract(Name = "DetailedConfigurationProfile", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class DetailedConfigurationProfile
    {
        [DataMember(IsRequired = true)] public int ManagedProfileId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public ProfileLookupValue AssignmentType { get; set; }
        [DataMember] public ProfileLookupValue Sensitivity { get; set; }
        [DataMember] public ProfileLookupValue Importance { get; set; }
        [DataMember] public ProfileLookupValue ManagedBy { get; set; }
        [DataMember] public ProfileLookupValue DeviceLiability { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public string Platform { get; set; }
        [DataMember] public string ModelName { get; set; }
        [DataMember] public string MinimumOperatingSystem { get; set; }
    }

    [DataContract(Name = "MobileDeviceConfigurationProfile", Namespace = "www.air-watch.com/services/entitytransport/m42")]
    public class MobileDeviceConfigurationProfile
    {
        [DataMember(IsRequired = true)] public EntityKey DeviceId { get; set; }
        [DataMember(IsRequired = true)] public ConfigurationProfileSample[] ConfigurationProfileSamples { get; set; }
        [DataMember] public DetailedConfigurationProfile[] DetailedProfiles { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class M42DeviceServiceClient : ClientBase<IM42DeviceService>
    {
        public M42DeviceServiceClient() { }

        public M42DeviceServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public MobileDeviceEntity[] GetFilteredDevicesFromLocationGroup(EntityKey locationGroupId, MobileDeviceFilterEntry filterCriteria, AWOperationContext operationContext) => Channel.GetFilteredDevicesFromLocationGroup(locationGroupId, filterCriteria, operationContext);

        public MobileDeviceConfigurationProfile GetConfigurationProfilesForDevice(DeviceEntity deviceEntity, AWOperationContext operationContext) => Channel.GetConfigurationProfilesForDevice(deviceEntity, operationContext);
    }
}
