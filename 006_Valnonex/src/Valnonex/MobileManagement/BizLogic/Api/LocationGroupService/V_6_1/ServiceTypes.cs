// Client types of the AirWatch location group service (6.1) that the generated contract names: only what the callers use.
namespace Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.V_6_1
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

    [DataContract(Name = "PicklistItem", Namespace = "www.air-watch.com/services/entitytransport/picklistitem")]
    public class PicklistItem
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string Text { get; set; }
    }

    [DataContract(Name = "EntityReference", Namespace = "www.air-watch.com/framework/services/entitytransport")]
    public class EntityReference
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(Name = "LocationGroupEntity", Namespace = "www.air-watch.com/services/entitytransport/locationgroup")]
    public class LocationGroupEntity
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string CustomerCode { get; set; }
        [DataMember] public PicklistItem Country { get; set; }
        [DataMember] public EntityReference ParentLocationGroupReference { get; set; }
    }

    [DataContract(Name = "LocationGroupSearchResult", Namespace = "www.air-watch.com/services/entitytransport/locationgroup")]
    public class LocationGroupSearchResult
    {
        [DataMember(IsRequired = true)] public EntityKey Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public LocationGroupSearchResult[] ChildLocationGroups { get; set; }
    }

    [DataContract(Name = "SKUOrderEntity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class SKUOrderEntity
    {
    }

    [DataContract(Name = "SaveSkuOrderResult", Namespace = "www.air-watch.com/services/entitytransport")]
    public class SaveSkuOrderResult
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class LocationGroupServiceClient : ClientBase<ILocationGroupService>
    {
        public LocationGroupServiceClient() { }

        public LocationGroupServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public LocationGroupEntity Load(EntityKey entityKey, AWOperationContext operationContext) => Channel.Load(entityKey, operationContext);

        public LocationGroupSearchResult LoadHierarchy(AWOperationContext operationContext) => Channel.LoadHierarchy(operationContext);
    }
}
