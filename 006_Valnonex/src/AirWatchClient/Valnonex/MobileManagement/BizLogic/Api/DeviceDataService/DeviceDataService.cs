using System;
using System.Runtime.Serialization;
using System.ServiceModel;

// 
// Dieser Quellcode wurde automatisch generiert von svcutil, Version=4.8.3752.0.
// 


namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddressFamily", Namespace="http://schemas.datacontract.org/2004/07/System.Net.Sockets")]
    public enum AddressFamily : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = -1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unix = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InterNetwork = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImpLink = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pup = 4,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Chaos = 5,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NS = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ipx = 6,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Iso = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Osi = 7,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ecma = 8,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataKit = 9,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ccitt = 10,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sna = 11,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecNet = 12,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DataLink = 13,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lat = 14,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HyperChannel = 15,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AppleTalk = 16,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NetBios = 17,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VoiceView = 18,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FireFox = 19,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Banyan = 21,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Atm = 22,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InterNetworkV6 = 23,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cluster = 24,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ieee12844 = 25,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Irda = 26,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NetworkDesigners = 28,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Max = 29,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CellularTechnologyTransport", Namespace="http://schemas.datacontract.org/2004/07/AW.Services.EntityTransport.Device")]
    public enum CellularTechnologyTransport : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GSM = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CDMA = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 3,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IDeviceD" +
        "ataService")]
    public interface IDeviceDataService {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataFo" +
            "rDateRange", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDat" +
            "aForDateRangeResponse")]
        GPSCoordinateEntity[] LoadDeviceGpsDataForDateRange(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext);

        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDataFo" +
            "rTimePeriod", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceGpsDat" +
            "aForTimePeriodResponse")]
        GPSCoordinateEntity[] LoadDeviceGpsDataForTimePeriod(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicati" +
            "onList", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicati" +
            "onListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicati" +
            "onListAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicati" +
            "onListAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceApplicati" +
            "onListCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        ApplicationOverviewTransport[] LoadDeviceApplicationList(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioning" +
            "Profiles", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioning" +
            "ProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioning" +
            "ProfilesAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioning" +
            "ProfilesAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadProvisioning" +
            "ProfilesCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        ProvisioningProfileSummary LoadProvisioningProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfiguration" +
            "Profiles", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfiguration" +
            "ProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfiguration" +
            "ProfilesAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfiguration" +
            "ProfilesAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadConfiguration" +
            "ProfilesCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        DeviceConfigurationProfileSamples LoadConfigurationProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContextTransport);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceMetricDe" +
            "tails", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadDeviceMetricDe" +
            "tailsResponse")]
        DeviceMetricEntity LoadDeviceMetricDetails(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadAdaptersByDev" +
            "ice", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/LoadAdaptersByDev" +
            "iceResponse")]
        AdapterEntity[] LoadAdaptersByDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/ListCertificates", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/ListCertificates" +
            "Response")]
        DeviceCertificateSamples ListCertificates(DeviceEntity deviceEntity, AWOperationContext operationContext);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IDeviceDataService/GetSecurityAuditDe" +
            "tails", ReplyAction="www.air-watch.com/services/servicedefinition/IDeviceDataService/GetSecurityAuditDe" +
            "tailsResponse")]
        ComplianceSummary GetSecurityAuditDetails(DeviceEntity deviceEntity, AWOperationContext operationContext);
    }
}
