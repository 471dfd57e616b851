namespace Valnonex.MobileManagement.BizLogic.Api.LocationGroupService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProvisionGroupDeviceAction", Namespace="www.air-watch.com/services/entitytransport/locationgroup")]
    public enum ProvisionGroupDeviceAction {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShutOffEnrollment = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllowEnrollment = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProvisionGroupUserAction", Namespace="www.air-watch.com/services/entitytransport/locationgroup")]
    public enum ProvisionGroupUserAction {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockUsers = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockUsers = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.ILocationGroupService" +
        "")]
    public interface ILocationGroupService {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Save", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveAirWatchLoggedSe" +
            "rviceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveAirWatchCodedE" +
            "xceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveCallContextEx" +
            "ceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        LocationGroupEntity Save(LocationGroupEntity locationGroupEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Load", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadAirWatchLoggedService" +
            "ExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadCallContextExc" +
            "eptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadAirWatchCoded" +
            "ExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupEntity Load(EntityKey entityKey, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Search", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchCallContextEx" +
            "ceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchAirWatchLogged" +
            "ServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchAirWatchCoded" +
            "ExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupSearchResult[] Search(LocationGroupSearchCriteria searchCriteria, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchy", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchyRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchyAirWatc" +
            "hLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchyCallCont" +
            "extExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchyAirWatc" +
            "hCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupSearchResult LoadHierarchy(AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroupRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroupAirW" +
            "atchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroupCall" +
            "ContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroupAirW" +
            "atchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool DeleteLocationGroup(EntityKey locationGroupKey, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroupRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroupAirWatchC" +
            "odedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroupCallConte" +
            "xtExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroupAirWatchL" +
            "oggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool DeleteUserInGroup(EntityKey locationGroup, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocation" +
            "GroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocati" +
            "onGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocati" +
            "onGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocati" +
            "onGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        void ProvisionLocationGroup(ProvisionGroupRequest locationGroupProvision, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticat" +
            "ionTypes", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthentica" +
            "tionTypesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthentica" +
            "tionTypesCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthentica" +
            "tionTypesAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthentica" +
            "tionTypesAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        V_6_1.EnrollmentUserAuthenticationType[] LoadGroupAuthenticationTypes(LocationGroupEntity locationGroup, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStat" +
            "usForLg", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusFor" +
            "LgResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStat" +
            "usForLgAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStat" +
            "usForLgCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStat" +
            "usForLgAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupEntity[] GetEnrollmentStatusForLg(int[] locationGroupIDs, AWOperationContext operationContext);
    }
}

namespace Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.V_6_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EnrollmentShutdownMode", Namespace="www.air-watch.com/services/entitytransport/locationgroup")]
    public enum EnrollmentShutdownMode {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NeverEnforce = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GemBasedEnforcement = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RealTimeEnforcement = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EnrollmentUserAuthenticationType", Namespace="www.air-watch.com/services/entitytransport")]
    public enum EnrollmentUserAuthenticationType {
        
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
}
