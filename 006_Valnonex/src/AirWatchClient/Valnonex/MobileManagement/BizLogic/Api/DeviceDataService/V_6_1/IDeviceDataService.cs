namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1 {
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "www.air-watch.com/services/servicedefinition", ConfigurationName = "AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1.IDeviceDataService")]
    public interface IDeviceDataService
    {
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataForDateRange", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataForDateRan" +
            "geResponse")]
        GPSCoordinateEntity[] LoadDeviceGpsDataForDateRange(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataForTimePeriod", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataForTimePeriodResponse")]
        GPSCoordinateEntity[] LoadDeviceGpsDataForTimePeriod(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicationList", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicationListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicationListCallContextException" +
            "TransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicationListAirWa" +
            "tchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicationListAirWatch" +
            "CodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        ApplicationOverviewTransport[] LoadDeviceApplicationList(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioningProfiles", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioningProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioningProfilesAirWatch" +
            "LoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioningProfilesCallContextExc" +
            "eptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioningProfilesAirWatchCod" +
            "edExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        ProvisioningProfileSummary LoadProvisioningProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfigurationProfiles", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfigurationProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfigurationProfilesAirWatchCode" +
            "dExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfigurationProfilesAirWatchL" +
            "oggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfigurationProfilesCallContextEx" +
            "ceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        DeviceConfigurationProfileSamples LoadConfigurationProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContextTransport);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceMetricDetails", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceMetricDetailsRespon" +
            "se")]
        DeviceMetricEntity LoadDeviceMetricDetails(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadAdaptersByDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadAdaptersByDeviceResponse")]
        AdapterEntity[] LoadAdaptersByDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/ListCertificates", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/ListCertificatesResponse")]
        DeviceCertificateSamples ListCertificates(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/GetSecurityAuditDetails", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/GetSecurityAuditDetailsResponse" +
            "")]
        ComplianceSummary GetSecurityAuditDetails(DeviceEntity deviceEntity, AWOperationContext operationContext);
    }
}
