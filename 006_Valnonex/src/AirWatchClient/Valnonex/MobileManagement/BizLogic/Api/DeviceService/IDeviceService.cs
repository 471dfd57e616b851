namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService {
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "www.air-watch.com/services/servicedefinition", ConfigurationName = "AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceService.IDeviceService")]
    public interface IDeviceService
    {
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Save", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SaveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveCallContextExceptionTranspor" +
            "tFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveAirWatchLoggedServiceE" +
            "xceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SaveAirWatchCodedExceptionTranspo" +
            "rtFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        DeviceEntity Save(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Load", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/LoadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadCallContextExceptionTransportF" +
            "ault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadAirWatchLoggedServic" +
            "eExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LoadAirWatchCodedExce" +
            "ptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        DeviceEntity Load(EntityKey entityKey, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/Search", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchAirWatchLoggedService" +
            "ExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchCallContextExceptionTra" +
            "nsportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SearchAirWatchCodedExcepti" +
            "onTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        DeviceSearchResult[] Search(DeviceSearchCriteria searchCriteria, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceCallContextExceptionTr" +
            "ansportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceAirWatchL" +
            "oggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UpdateDeviceAirWatchCo" +
            "dedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        EntityKey UpdateDevice(DeviceEntity deviceEntityTransport);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceAirWatchLoggedSer" +
            "viceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceAirWatchCoded" +
            "ExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/LockDeviceCallContextExceptio" +
            "nTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        bool LockDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscode", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeAirWatchCodedExc" +
            "eptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeCallContextExcept" +
            "ionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/ClearPasscodeAirWatch" +
            "LoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool ClearPasscode(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipe", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeAirWatchCodedException" +
            "TransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeCallContextException" +
            "TransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/DeviceWipeAirWatchLoggedSe" +
            "rviceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool DeviceWipe(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceAirWatchCodedE" +
            "xceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceCallContextExce" +
            "ptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/UnenrollDeviceAirWatch" +
            "LoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool UnenrollDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessage", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageAirWatchLog" +
            "gedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageCallContextExceptio" +
            "nTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/SendMessageAirWatchCodedE" +
            "xceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        bool SendMessage(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroupRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroupAirW" +
            "atchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationGroupCallC" +
            "ontextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceService/GetDevicesByLocationG" +
            "roupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        DeviceDashboardSummary[] GetDevicesByLocationGroup(EntityKey locationGroupId, AWOperationContext operationContext);
    }
}
