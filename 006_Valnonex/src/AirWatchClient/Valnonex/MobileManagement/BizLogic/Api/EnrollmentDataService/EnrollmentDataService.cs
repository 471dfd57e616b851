namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="EnrollmentUserAuthenticationType", Namespace="www.air-watch.com/services/entitytransport")]
public enum EnrollmentUserAuthenticationType : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Uninitialized = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Directory = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Basic = 2,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AuthenticationProxy = 3,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    TokenOnly = 4,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Saml = 5,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="ProfileTypes", Namespace="www.air-watch.com/services/entitytransport")]
public enum ProfileTypes : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Passcode = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Restrictions = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    WiFi = 2,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    VPN = 3,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Email = 4,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    ExchangeActiveSync = 5,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    LDAP = 6,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    CalDAV = 7,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SubscribedCalendars = 8,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    WebClips = 9,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Advanced = 10,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SCEP = 11,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    CardDav = 12,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Certificate = 13,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    MDMSettings = 14,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    CustomSettings = 15,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    iOSAgentSettings = 16,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Device = 17,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Agent = 18,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    ProvisioningSettings = 19,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    TelecomGroup = 20,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AdvancedGroup = 21,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AndroidAgentSettings = 22,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SymbianAgentSettings = 23,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    WindowsMobileAgentSettings = 24,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    BookmarkSettings = 25,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    CertificateSettings = 26,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    KioskSettings = 27,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SecuritySettings = 28,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AuthenticationSettings = 29,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AccessControlSettings = 30,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    ComplianceSettings = 31,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.IEnrollmentServ" +
    "ice")]
public interface IEnrollmentService
{
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentUser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentUserResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
        "serAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnroll" +
        "mentUserAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentUserC" +
        "allContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    void RegisterEnrollmentUser(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.EnrollmentUserEntity userEntityTransport, Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceForUser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceForUserResp" +
        "onse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceFor" +
        "UserAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceForU" +
        "serAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceForUserC" +
        "allContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    void RegisterDeviceForUser(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.EnrollmentUserEntity userEntityTransport, Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.EnrollmentDeviceEntity deviceEntityTransport, Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentUser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentUserRe" +
        "sponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmen" +
        "tUserAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentUserCallC" +
        "ontextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentUserAi" +
        "rWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    void RemoveEnrollmentUser(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.RemoveEnrollmentUserRequest userRequestTransport, Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserProfiles", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserProfilesResp" +
        "onse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserProfiles" +
        "AirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserProfilesCall" +
        "ContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserProfil" +
        "esAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.PublishProfileResponse[] PublishUserProfiles(Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.PublishProfileRequest profileRequestTransport, Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.AWOperationContext operationContext);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="MessageType", Namespace="www.air-watch.com/services/entitytransport")]
public enum MessageType : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Email = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SMS = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    None = -1,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="RemoveUserActions", Namespace="www.air-watch.com/services/entitytransport")]
public enum RemoveUserActions : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    None = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    DeactivateUser = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    DeleteUser = 2,
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="RemoveUserDeviceActions", Namespace="www.air-watch.com/services/entitytransport")]
public enum RemoveUserDeviceActions : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    None = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    EnterpriseWipe = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Wipe = 2,
}
}
