// Client types of the AirWatch device data service (6.1) that the generated contract names: only what the callers use.
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// The contract Name and Namespace, not the C# class name, are what the data contract
    /// serializer writes and expects, so they must match the service's names exactly.
    /// </summary>
    [DataContract(Name = "AWOperationContext", Namespace = "www.air-watch.com/services/entitytransport")]
    public class AWOperationContext
    {
        /// <summary>
        /// IsRequired makes deserialization fail when the element is absent from a message.
        /// </summary>
        [DataMember(IsRequired = true)] public ServiceIdentity Identity { get; set; }
    }

    [DataContract(Name = "ServiceIdentity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class ServiceIdentity
    {
        [DataMember(IsRequired = true)] public string Name { get; set; }
    }

    [DataContract(Name = "EntityKey", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityKey
    {
        [DataMember(IsRequired = true)] public int Value { get; set; }
    }

    /// <summary>
    /// EntityKeyEx carries two integer values, of which only Value1 is required.
    /// </summary>
    [DataContract(Name = "EntityKeyEx", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityKeyEx
    {
        [DataMember(IsRequired = true)] public int Value1 { get; set; }
        /// <summary>
        /// Value2 is optional: it may be missing from a message, and then it keeps its default of
        /// 0.
        /// </summary>
        [DataMember] public int Value2 { get; set; }
    }

    [DataContract(Name = "DeviceEntity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class DeviceEntity
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
    }

    /// <summary>
    /// This type and DevicePlatformOperatingSystem use the DeviceProfile namespace, so the
    /// serializer matches them only under that namespace.
    /// </summary>
    [DataContract(Name = "DeviceModelEntity", Namespace = "www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DeviceModelEntity
    {
        /// <summary>
        /// Both members are optional, so either one may be absent and stay null.
        /// </summary>
        [DataMember] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(Name = "DevicePlatformOperatingSystem", Namespace = "www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DevicePlatformOperatingSystem
    {
        [DataMember] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
    }
}
