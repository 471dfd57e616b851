namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.V_6_1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.V_6_" +
        "1.IEnrollmentService")]
    public interface IEnrollmentService {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
            "ser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
            "serResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
            "serCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
            "serAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterEnrollmentU" +
            "serAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        void RegisterEnrollmentUser(EnrollmentUserEntity userEntityTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceF" +
            "orUser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceF" +
            "orUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceF" +
            "orUserCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceF" +
            "orUserAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RegisterDeviceF" +
            "orUserAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        void RegisterDeviceForUser(EnrollmentUserEntity userEntityTransport, EnrollmentDeviceEntity deviceEntityTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentU" +
            "ser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentU" +
            "serResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentU" +
            "serAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentU" +
            "serCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/RemoveEnrollmentU" +
            "serAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        void RemoveEnrollmentUser(RemoveEnrollmentUserRequest userRequestTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserPro" +
            "files", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserPro" +
            "filesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserPro" +
            "filesCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserPro" +
            "filesAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/PublishUserPro" +
            "filesAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        PublishProfileResponse[] PublishUserProfiles(PublishProfileRequest profileRequestTransport, AWOperationContext operationContext);

        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/LoadEnrolledDevic" +
            "eUser", ReplyAction="www.air-watch.com/services/servicedefinition/IEnrollmentService/LoadEnrolledDevic" +
            "eUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/LoadEnrolledDevic" +
            "eUserAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/LoadEnrolledDevic" +
            "eUserAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IEnrollmentService/LoadEnrolledDevic" +
            "eUserCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        EnrollmentUserEntity LoadEnrolledDeviceUser(DeviceEntity deviceEntityTransport, AWOperationContext operationContextTransport);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MessageType", Namespace="www.air-watch.com/services/entitytransport")]
    public enum MessageType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SMS = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = -1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProfileTypes", Namespace="www.air-watch.com/services/entitytransport")]
    public enum ProfileTypes : int {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveUserActions", Namespace="www.air-watch.com/services/entitytransport")]
    public enum RemoveUserActions : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeactivateUser = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeleteUser = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoveUserDeviceActions", Namespace="www.air-watch.com/services/entitytransport")]
    public enum RemoveUserDeviceActions : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EnterpriseWipe = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wipe = 2,
    }
}
