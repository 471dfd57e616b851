// Client types of the AirWatch enrollment service (5.17) that the generated contract names: only what the callers use.
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService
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

    [DataContract(Name = "EnrollmentUserEntity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class EnrollmentUserEntity
    {
        [DataMember] public string ActivationCode { get; set; }
        [DataMember] public EnrollmentUserAuthenticationType Authentication { get; set; }
        [DataMember] public string EmailAddress { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public MessageType MessageType { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string UserPassword { get; set; }
        [DataMember] public string PhoneNumber { get; set; }
    }

    [DataContract(Name = "EnrollmentDeviceEntity", Namespace = "www.air-watch.com/services/entitytransport")]
    public class EnrollmentDeviceEntity
    {
        [DataMember] public string Udid { get; set; }
    }

    [DataContract(Name = "RemoveEnrollmentUserRequest", Namespace = "www.air-watch.com/services/entitytransport")]
    public class RemoveEnrollmentUserRequest
    {
    }

    [DataContract(Name = "PublishProfileRequest", Namespace = "www.air-watch.com/services/entitytransport")]
    public class PublishProfileRequest
    {
    }

    [DataContract(Name = "PublishProfileResponse", Namespace = "www.air-watch.com/services/entitytransport")]
    public class PublishProfileResponse
    {
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class EnrollmentServiceClient : ClientBase<IEnrollmentService>
    {
        public EnrollmentServiceClient() { }

        public EnrollmentServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public void RegisterEnrollmentUser(EnrollmentUserEntity userEntityTransport, AWOperationContext operationContext) => Channel.RegisterEnrollmentUser(userEntityTransport, operationContext);

        public void RegisterDeviceForUser(EnrollmentUserEntity userEntityTransport, EnrollmentDeviceEntity deviceEntityTransport, AWOperationContext operationContext) => Channel.RegisterDeviceForUser(userEntityTransport, deviceEntityTransport, operationContext);
    }
}
