namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1 {
    using System.Runtime.Serialization;
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
    public class CallContextException : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Guid IdentifierField;
        
        private string MessageField;
        
        private string OperationNameField;
        
        private string ServiceNameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid Identifier {
            get {
                return this.IdentifierField;
            }
            set {
                this.IdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string OperationName {
            get {
                return this.OperationNameField;
            }
            set {
                this.OperationNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ServiceName {
            get {
                return this.ServiceNameField;
            }
            set {
                this.ServiceNameField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1.AirWatchLoggedServiceException))]
    public class AirWatchServiceException : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int ErrorCodeField;
        
        private string MessageField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                this.ErrorCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
    public class AirWatchLoggedServiceException : AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1.AirWatchServiceException {
        
        private System.Guid IdentifierField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid Identifier {
            get {
                return this.IdentifierField;
            }
            set {
                this.IdentifierField = value;
            }
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DeviceDataServiceClient : System.ServiceModel.ClientBase<IDeviceDataService>, IDeviceDataService {
        
        public DeviceDataServiceClient() {
        }
        
        public DeviceDataServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DeviceDataServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DeviceDataServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DeviceDataServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public GPSCoordinateEntity[] LoadDeviceGpsDataForDateRange(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext) {
            return base.Channel.LoadDeviceGpsDataForDateRange(deviceId, deviceGpsDataSearchTransport, operationContext);
        }
        
        public GPSCoordinateEntity[] LoadDeviceGpsDataForTimePeriod(EntityKey deviceId, DeviceGpsDataSearchCriteria deviceGpsDataSearchTransport, AWOperationContext operationContext) {
            return base.Channel.LoadDeviceGpsDataForTimePeriod(deviceId, deviceGpsDataSearchTransport, operationContext);
        }
        
        public ApplicationOverviewTransport[] LoadDeviceApplicationList(DeviceEntity deviceEntity, AWOperationContext operationContext) {
            return base.Channel.LoadDeviceApplicationList(deviceEntity, operationContext);
        }
        
        public ProvisioningProfileSummary LoadProvisioningProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContext) {
            return base.Channel.LoadProvisioningProfiles(deviceEntityTransport, operationContext);
        }
        
        public DeviceConfigurationProfileSamples LoadConfigurationProfiles(DeviceEntity deviceEntityTransport, AWOperationContext operationContextTransport) {
            return base.Channel.LoadConfigurationProfiles(deviceEntityTransport, operationContextTransport);
        }
        
        public DeviceMetricEntity LoadDeviceMetricDetails(DeviceEntity deviceEntity, AWOperationContext operationContext) {
            return base.Channel.LoadDeviceMetricDetails(deviceEntity, operationContext);
        }
        
        public AdapterEntity[] LoadAdaptersByDevice(DeviceEntity deviceEntity, AWOperationContext operationContext) {
            return base.Channel.LoadAdaptersByDevice(deviceEntity, operationContext);
        }
        
        public DeviceCertificateSamples ListCertificates(DeviceEntity deviceEntity, AWOperationContext operationContext) {
            return base.Channel.ListCertificates(deviceEntity, operationContext);
        }
        
        public ComplianceSummary GetSecurityAuditDetails(DeviceEntity deviceEntity, AWOperationContext operationContext) {
            return base.Channel.GetSecurityAuditDetails(deviceEntity, operationContext);
        }
    }
}
