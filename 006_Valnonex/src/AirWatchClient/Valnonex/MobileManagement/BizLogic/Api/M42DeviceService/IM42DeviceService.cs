namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="Valnonex.MobileManagement.BizLogic.Api.M42DeviceService.IM42DeviceService")]
    public interface IM42DeviceService {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        MobileDeviceEntity[] GetDevicesFromLocationGroup(EntityKey locationGroupId, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        MobileDeviceEntity[] GetFilteredDevicesFromLocationGroup(EntityKey locationGroupId, MobileDeviceFilterEntry filterCriteria, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        MobileDeviceConfigurationProfile GetConfigurationProfilesForDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
    }
}
