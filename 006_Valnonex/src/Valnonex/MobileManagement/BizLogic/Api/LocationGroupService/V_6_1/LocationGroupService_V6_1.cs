namespace Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.V_6_1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="Valnonex.MobileManagement.BizLogic.Api.LocationGroupService.V_6_1.ILocationGroupS" +
        "ervice")]
    public interface ILocationGroupService {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Save", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveCallConte" +
            "xtExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveAirWatc" +
            "hLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveAirWatc" +
            "hCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupEntity Save(LocationGroupEntity locationGroupEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Load", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadCallConte" +
            "xtExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadAirWatc" +
            "hLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadAirWatc" +
            "hCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupEntity Load(EntityKey entityKey, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/Search", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchAir" +
            "WatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchCallCon" +
            "textExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SearchAir" +
            "WatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupSearchResult[] Search(LocationGroupSearchCriteria searchCriteria, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHierarchy", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHier" +
            "archyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHier" +
            "archyAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHier" +
            "archyAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadHier" +
            "archyCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        LocationGroupSearchResult LoadHierarchy(AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLoca" +
            "tionGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLoca" +
            "tionGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLoca" +
            "tionGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteLoca" +
            "tionGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        bool DeleteLocationGroup(EntityKey locationGroupKey, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUserInGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUser" +
            "InGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUser" +
            "InGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUser" +
            "InGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/DeleteUser" +
            "InGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool DeleteUserInGroup(EntityKey locationGroup, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLoc" +
            "ationGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLoc" +
            "ationGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLoc" +
            "ationGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/ProvisionLoc" +
            "ationGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        void ProvisionLocationGroup(ProvisionGroupRequest locationGroupProvision, AWOperationContext operationContext);

        [System.ServiceModel.OperationContractAttribute(Action = "www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticationTypes", ReplyAction = "www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticationTypesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticationTypesAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticationTypesCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/LoadGroupAuthenticationTypesAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        EnrollmentUserAuthenticationType[] LoadGroupAuthenticationTypes(LocationGroupEntity locationGroup, AWOperationContext operationContext);

        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusForLg", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusForLgResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusForLgCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusForLgAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/GetEnrollmentStatusForLgAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        LocationGroupEntity[] GetEnrollmentStatusForLg(int[] locationGroupIDs, AWOperationContext operationContext);

        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetShutdownModeValue", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetShutdownModeValueResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetShutdownModeValueAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetShutdownModeValueCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetShutdownModeValueAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool SetShutdownModeValue(EntityKey locationGroupId, EnrollmentShutdownMode mode, AWOperationContext operationContext);

        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetLocationGroupToSoho", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetLocationGroupToSohoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetLocationGroupToSohoAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetLocationGroupToSohoCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SetLocationGroupToSohoAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool SetLocationGroupToSoho(EntityKey locationGroupId, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveSkuOrder", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveSkuOrderR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveSkuOrder" +
            "CallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveSkuOrder" +
            "AirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/SaveSkuOrder" +
            "AirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        SaveSkuOrderResult SaveSkuOrder(SKUOrderEntity skuOrder, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/UpdateSkuOrder", ReplyAction="www.air-watch.com/services/servicedefinition/ILocationGroupService/UpdateSkuO" +
            "rderResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/UpdateSkuO" +
            "rderAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/UpdateSkuO" +
            "rderAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/ILocationGroupService/UpdateSkuO" +
            "rderCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        bool UpdateSkuOrder(SKUOrderEntity skuOrder, AWOperationContext operationContext);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseType", Namespace="www.air-watch.com/services/entitytransport")]
    public enum LicenseType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PerDeviceAndUser = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trial = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Production = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProvisionGroupDeviceAction", Namespace="www.air-watch.com/services/entitytransport/locationgroup")]
    public enum ProvisionGroupDeviceAction : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShutOffEnrollment = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllowEnrollment = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProvisionGroupUserAction", Namespace="www.air-watch.com/services/entitytransport/locationgroup")]
    public enum ProvisionGroupUserAction : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LockUsers = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnlockUsers = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SKU", Namespace="www.air-watch.com/services/entitytransport")]
    public enum SKU : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MDM = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FSecure = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ShutdownMode", Namespace="www.air-watch.com/services/entitytransport")]
    public enum ShutdownMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Never = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GEM = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RealTime = 3,
    }
}
