namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.IDeviceService")]
public interface IDeviceService
{
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Save", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SaveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveCallContextExceptionTra" +
        "nsportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveAirWatchLoggedServiceExcep" +
        "tionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveAirWatchCodedExceptionTrans" +
        "portFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity Save(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Load", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/LoadResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadAirWatchLoggedService" +
        "ExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadCallContextExceptionTra" +
        "nsportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadAirWatchCodedExceptionTrans" +
        "portFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity Load(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.EntityKey entityKey, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Search", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SearchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchCallContextExceptionTra" +
        "nsportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchAirWatchLoggedService" +
        "ExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchAirWatchCodedException" +
        "TransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceSearchResult[] Search(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceSearchCriteria searchCriteria, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceAirWatchLoggedServiceExcepti" +
        "onTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceAirWatchCodedExceptionTr" +
        "ansportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceCallContextException" +
        "TransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.EntityKey UpdateDevice(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntityTransport);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceCallContextExceptionTr" +
        "ansportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceAirWatchLoggedServ" +
        "iceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceAirWatchCodedExcepti" +
        "onTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool LockDevice(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscode", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeAirWatchLoggedSer" +
        "viceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeCallContextExceptio" +
        "nTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeAirWatchCodedExc" +
        "eptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool ClearPasscode(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipe", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeCallContextExceptionT" +
        "ransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeAirWatchLoggedSe" +
        "rviceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeAirWatchCodedExce" +
        "ptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool DeviceWipe(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceAirWatchCodedEx" +
        "ceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceCallContextExce" +
        "ptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceAirWatchLogg" +
        "edServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool UnenrollDevice(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessage", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageCallContextExce" +
        "ptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageAirWatchLogged" +
        "ServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageAirWatchCodedEx" +
        "ceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool SendMessage(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/QueryDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/QueryDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/QueryDeviceCallContextException" +
        "TransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/QueryDeviceAirWatchLoggedSe" +
        "rviceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/QueryDeviceAirWatchCodedExcepti" +
        "onTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    bool QueryDevice(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroupRe" +
        "sponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroupCallCo" +
        "ntextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroup" +
        "AirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroup" +
        "AirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceDashboardSummary[] GetDevicesByLocationGroup(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.EntityKey locationGroupId, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/RemoveDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/RemoveDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/RemoveDeviceAirWatchLoggedSer" +
        "viceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/RemoveDeviceAirWatchCodedExce" +
        "ptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.ServiceModel.FaultContractAttribute(typeof(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/RemoveDeviceCallContextExcepti" +
        "onTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    bool RemoveDevice(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.EntityKey deviceId, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByEnrollmentUser", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByEnrollmentUserRespo" +
        "nse")]
    Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceDashboardSummary[] GetDevicesByEnrollmentUser(string enrollmentUserName);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByIsCompromised", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByIsCompromised" +
        "Response")]
    System.Collections.Generic.Dictionary<string, int> GetDeviceSummaryByIsCompromised();
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByPasscode", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByPasscodeRe" +
        "sponse")]
    System.Collections.Generic.Dictionary<string, int> GetDeviceSummaryByPasscode();
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByDataEncryption", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByDataEncry" +
        "ptionResponse")]
    System.Collections.Generic.Dictionary<string, int> GetDeviceSummaryByDataEncryption();
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByOwnership", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByOwnershipRe" +
        "sponse")]
    System.Collections.Generic.Dictionary<string, int> GetDeviceSummaryByOwnership();
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByPlatform", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDeviceSummaryByPlatformRes" +
        "ponse")]
    System.Collections.Generic.Dictionary<string, int> GetDeviceSummaryByPlatform();
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/ChangeLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/ChangeLocationGroupResponse")]
    bool ChangeLocationGroup(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.DeviceEntity deviceEntity, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.EntityKey locationGroupId, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
    
    [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageEx", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageExResponse")]
    bool SendMessageEx(Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.SendMessageRequest sendMessageRequest, Valnonex.MobileManagement.BizLogic.Api.DeviceService.V_6_1.AWOperationContext operationContext);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="MessageFormat", Namespace="www.air-watch.com/services/entitytransport/device")]
public enum MessageFormat : int
{
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Email = 0,
    [System.Runtime.Serialization.EnumMemberAttribute()]
    SMS = 1,
    [System.Runtime.Serialization.EnumMemberAttribute()]
    ApnsOrCloud = 2,
}
}
