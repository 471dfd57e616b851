namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService.V_6_1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurationType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum ConfigurationType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Device = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MDM = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Application = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Custom = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AgentSettings = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SDKPolicies = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SecureBrowser = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MDMCommand = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContentManagement = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MDMCompliance = 10,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformSettingDataType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum DevicePlatformSettingDataType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Integer = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Boolean = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Byte = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Data = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EncryptedString = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformSettingType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum DevicePlatformSettingType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleValue = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ArrayValue = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BitwiseAnd = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BitwiseOr = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleValueWithSubSettings = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceProfileAssignmentType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum DeviceProfileAssignmentType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Custom = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Optional = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Interactive = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceProfileDeviceStatusType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum DeviceProfileDeviceStatusType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PendingInstall = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnconfirmedInstall = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfirmedInstall = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PendingRemoval = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnconfirmedRemoval = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfirmedRemoval = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceType", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public enum DeviceType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WindowsMobile = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Apple = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BlackBerry = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Symbian = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Android = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Athena = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Motorola = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WindowsPhone = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MaxTypeValue = 9,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="www.air-watch.com/services/servicedefinition", ConfigurationName="AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService.V_6_1.IM4" +
        "2DeviceService")]
    public interface IM42DeviceService {
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetDevicesFromLoca" +
            "tionGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        MobileDeviceEntity[] GetDevicesFromLocationGroup(EntityKey locationGroupId, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroup", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetFilteredDevicesFr" +
            "omLocationGroupAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        MobileDeviceEntity[] GetFilteredDevicesFromLocationGroup(EntityKey locationGroupId, MobileDeviceFilterEntry filterCriteria, AWOperationContext operationContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDevice", ReplyAction="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(CallContextException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceCallContextExceptionTransportFault", Name="CallContextException", Namespace="www.air-watch.com/services/entitytransport/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchLoggedServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceAirWatchLoggedServiceExceptionTransportFault", Name="AirWatchLoggedServiceException", Namespace="www.air-watch.com/services/exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(AirWatchServiceException), Action="www.air-watch.com/services/servicedefinition/IM42DeviceService/GetConfigurationPro" +
            "filesForDeviceAirWatchCodedExceptionTransportFault", Name="AirWatchServiceException", Namespace="www.air-watch.com/services/exceptions")]
        MobileDeviceConfigurationProfile GetConfigurationProfilesForDevice(DeviceEntity deviceEntity, AWOperationContext operationContext);
    }
}
