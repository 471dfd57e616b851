#pragma warning disable 1591

namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1 {
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformEntity", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DevicePlatformEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private DevicePlatformSettingGroup[] GroupsField;
        
        private bool IsEnabledField;
        
        private DeviceModelEntity[] ModelsField;
        
        private string NameField;
        
        private DevicePlatformOperatingSystem[] OperatingSystemsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformSettingGroup[] Groups {
            get {
                return this.GroupsField;
            }
            set {
                this.GroupsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEnabled {
            get {
                return this.IsEnabledField;
            }
            set {
                this.IsEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceModelEntity[] Models {
            get {
                return this.ModelsField;
            }
            set {
                this.ModelsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformOperatingSystem[] OperatingSystems {
            get {
                return this.OperatingSystemsField;
            }
            set {
                this.OperatingSystemsField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceProfileVersionEntity", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DeviceProfileVersionEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool IsPublishedField;
        
        private EntityKey ProfileVersionIDField;
        
        private EntityKey PublishedByField;

        private System.Nullable<System.DateTime> PublishedDateField;

        private DeviceProfileSettingValueEntity[] SettingsField;
        
        private int VersionField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPublished {
            get {
                return this.IsPublishedField;
            }
            set {
                this.IsPublishedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey ProfileVersionID {
            get {
                return this.ProfileVersionIDField;
            }
            set {
                this.ProfileVersionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey PublishedBy {
            get {
                return this.PublishedByField;
            }
            set {
                this.PublishedByField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> PublishedDate {
            get {
                return this.PublishedDateField;
            }
            set {
                this.PublishedDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceProfileSettingValueEntity[] Settings {
            get {
                return this.SettingsField;
            }
            set {
                this.SettingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformSettingGroup", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DevicePlatformSettingGroup : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool AllowMultipleField;
        
        private ConfigurationType ConfigurationTypeField;
        
        private string DescriptionField;
        
        private string DescriptionGlobalizationKeyField;
        
        private DevicePlatformEntity DevicePlatformField;
        
        private int DisplayOrderField;
        
        private string GlobalizationKeyField;
        
        private bool IsEnabledField;
        
        private bool IsModelSpecificField;
        
        private bool IsOperatingSystemSpecificField;
        
        private string KeyField;
        
        private DeviceModelEntity[] ModelsField;
        
        private string NameField;
        
        private DevicePlatformOperatingSystem[] OperatingSystemsField;
        
        private bool RequiredField;
        
        private string RequiredResourceKeyField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowMultiple {
            get {
                return this.AllowMultipleField;
            }
            set {
                this.AllowMultipleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConfigurationType ConfigurationType {
            get {
                return this.ConfigurationTypeField;
            }
            set {
                this.ConfigurationTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DescriptionGlobalizationKey {
            get {
                return this.DescriptionGlobalizationKeyField;
            }
            set {
                this.DescriptionGlobalizationKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformEntity DevicePlatform {
            get {
                return this.DevicePlatformField;
            }
            set {
                this.DevicePlatformField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DisplayOrder {
            get {
                return this.DisplayOrderField;
            }
            set {
                this.DisplayOrderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GlobalizationKey {
            get {
                return this.GlobalizationKeyField;
            }
            set {
                this.GlobalizationKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEnabled {
            get {
                return this.IsEnabledField;
            }
            set {
                this.IsEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsModelSpecific {
            get {
                return this.IsModelSpecificField;
            }
            set {
                this.IsModelSpecificField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOperatingSystemSpecific {
            get {
                return this.IsOperatingSystemSpecificField;
            }
            set {
                this.IsOperatingSystemSpecificField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceModelEntity[] Models {
            get {
                return this.ModelsField;
            }
            set {
                this.ModelsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformOperatingSystem[] OperatingSystems {
            get {
                return this.OperatingSystemsField;
            }
            set {
                this.OperatingSystemsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Required {
            get {
                return this.RequiredField;
            }
            set {
                this.RequiredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RequiredResourceKey {
            get {
                return this.RequiredResourceKeyField;
            }
            set {
                this.RequiredResourceKeyField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceProfileSettingValueEntity", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DeviceProfileSettingValueEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int ConfigurationNumberField;
        
        private EntityKey IDField;
        
        private int SequenceField;
        
        private DevicePlatformSettingEntity SettingField;
        
        private bool UseLookupValueField;
        
        private string ValueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ConfigurationNumber {
            get {
                return this.ConfigurationNumberField;
            }
            set {
                this.ConfigurationNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Sequence {
            get {
                return this.SequenceField;
            }
            set {
                this.SequenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformSettingEntity Setting {
            get {
                return this.SettingField;
            }
            set {
                this.SettingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseLookupValue {
            get {
                return this.UseLookupValueField;
            }
            set {
                this.UseLookupValueField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformSettingEntity", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DevicePlatformSettingEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private DevicePlatformSettingDataType DataTypeField;
        
        private string DefaultValueField;
        
        private string DescriptionField;
        
        private EntityKey IDField;
        
        private bool IncludeMaxOperatingSystemField;
        
        private bool IncludeMinOperatingSystemField;
        
        private bool IsEncryptedField;
        
        private bool IsModelSpecificField;
        
        private bool IsOperatingSystemSpecificField;
        
        private bool IsOptionedField;
        
        private bool IsRequiredField;
        
        private string KeyField;
        
        private int MaxOperatingSystemIDField;
        
        private int MinOperatingSystemIDField;
        
        private string NameField;
        
        private DevicePlatformSettingOption[] OptionsField;
        
        private string ParentKeyField;
        
        private DevicePlatformSettingType SettingTypeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformSettingDataType DataType {
            get {
                return this.DataTypeField;
            }
            set {
                this.DataTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultValue {
            get {
                return this.DefaultValueField;
            }
            set {
                this.DefaultValueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey ID {
            get {
                return this.IDField;
            }
            set {
                this.IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeMaxOperatingSystem {
            get {
                return this.IncludeMaxOperatingSystemField;
            }
            set {
                this.IncludeMaxOperatingSystemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IncludeMinOperatingSystem {
            get {
                return this.IncludeMinOperatingSystemField;
            }
            set {
                this.IncludeMinOperatingSystemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEncrypted {
            get {
                return this.IsEncryptedField;
            }
            set {
                this.IsEncryptedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsModelSpecific {
            get {
                return this.IsModelSpecificField;
            }
            set {
                this.IsModelSpecificField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOperatingSystemSpecific {
            get {
                return this.IsOperatingSystemSpecificField;
            }
            set {
                this.IsOperatingSystemSpecificField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOptioned {
            get {
                return this.IsOptionedField;
            }
            set {
                this.IsOptionedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRequired {
            get {
                return this.IsRequiredField;
            }
            set {
                this.IsRequiredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxOperatingSystemID {
            get {
                return this.MaxOperatingSystemIDField;
            }
            set {
                this.MaxOperatingSystemIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MinOperatingSystemID {
            get {
                return this.MinOperatingSystemIDField;
            }
            set {
                this.MinOperatingSystemIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformSettingOption[] Options {
            get {
                return this.OptionsField;
            }
            set {
                this.OptionsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentKey {
            get {
                return this.ParentKeyField;
            }
            set {
                this.ParentKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DevicePlatformSettingType SettingType {
            get {
                return this.SettingTypeField;
            }
            set {
                this.SettingTypeField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DevicePlatformSettingOption", Namespace="www.air-watch.com/services/entitytransport/DeviceProfile")]
    public class DevicePlatformSettingOption : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private EntityKey DevicePlatformSettingIdField;
        
        private string FilterKeyField;
        
        private string KeyField;
        
        private string NameField;
        
        private string ValueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey DevicePlatformSettingId {
            get {
                return this.DevicePlatformSettingIdField;
            }
            set {
                this.DevicePlatformSettingIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FilterKey {
            get {
                return this.FilterKeyField;
            }
            set {
                this.FilterKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceCertificateSamples", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class DeviceCertificateSamples : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private DeviceCertificate[] CertificatesField;
        
        private EntityKey DeviceIdField;
        
        private System.Nullable<System.DateTime> LastSampleScanTimeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceCertificate[] Certificates {
            get {
                return this.CertificatesField;
            }
            set {
                this.CertificatesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey DeviceId {
            get {
                return this.DeviceIdField;
            }
            set {
                this.DeviceIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSampleScanTime {
            get {
                return this.LastSampleScanTimeField;
            }
            set {
                this.LastSampleScanTimeField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceCertificate", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class DeviceCertificate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool CertificateLoadedField;
        
        private byte[] DataField;
        
        private EntityKey DeviceIdField;
        
        private string ErrorField;
        
        private System.Nullable<System.DateTime> FirstSampleTimeField;
        
        private EntityKeyEx IdField;
        
        private bool IsIdentityField;
        
        private System.Nullable<System.DateTime> LastSampleTimeField;
        
        private string NameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CertificateLoaded {
            get {
                return this.CertificateLoadedField;
            }
            set {
                this.CertificateLoadedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Data {
            get {
                return this.DataField;
            }
            set {
                this.DataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey DeviceId {
            get {
                return this.DeviceIdField;
            }
            set {
                this.DeviceIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Error {
            get {
                return this.ErrorField;
            }
            set {
                this.ErrorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> FirstSampleTime {
            get {
                return this.FirstSampleTimeField;
            }
            set {
                this.FirstSampleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKeyEx Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsIdentity {
            get {
                return this.IsIdentityField;
            }
            set {
                this.IsIdentityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSampleTime {
            get {
                return this.LastSampleTimeField;
            }
            set {
                this.LastSampleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ComplianceSummary", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class ComplianceSummary : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Nullable<int> ActiveAppCountField;
        
        private System.Nullable<int> ActiveCertCountField;
        
        private System.Nullable<bool> AllProfilesAssignedField;
        
        private System.Nullable<int> CertificateCountField;
        
        private string CurrentCarrierField;
        
        private string CurrentMCCField;
        
        private string CurrentMNCField;
        
        private System.Nullable<bool> DataProtectionEnabledField;
        
        private System.Nullable<bool> DataRoamingEnabledField;
        
        private bool EmailConfiguredField;
        
        private System.Nullable<int> ExpiringCertCountField;
        
        private System.Nullable<bool> HasBlockLevelField;
        
        private System.Nullable<bool> HasFileLevelField;
        
        private string HomeCarrierField;
        
        private string HomeMCCField;
        
        private string HomeMNCField;
        
        private System.Nullable<bool> IsCompromisedField;
        
        private System.Nullable<bool> IsRoamingField;
        
        private System.Nullable<System.DateTime> LastApplicationListScanField;
        
        private System.Nullable<System.DateTime> LastCertificateScanField;
        
        private System.Nullable<System.DateTime> LastConfigurationProfileScanField;
        
        private System.Nullable<System.DateTime> LastDeviceInformationScanField;
        
        private System.Nullable<System.DateTime> LastProvisioningProfileScanField;
        
        private System.Nullable<System.DateTime> LastRestrictionsScanField;
        
        private System.Nullable<System.DateTime> LastSIMCardChangeField;
        
        private System.Nullable<bool> LastSIMCardChange30Field;
        
        private System.Nullable<System.DateTime> LastSecurityScanField;
        
        private System.Nullable<System.DateTime> MDMBrokenLastField;
        
        private System.Nullable<bool> MDMBrokenLast30Field;
        
        private System.Nullable<bool> MDMManagedField;
        
        private System.Nullable<bool> OSIsCompliantField;
        
        private System.Nullable<bool> PasscodeCompliantField;
        
        private System.Nullable<bool> PasscodeCompliantWithProfilesField;
        
        private System.Nullable<bool> PasscodePresentField;
        
        private System.Nullable<int> ProfileCountField;
        
        private System.Nullable<int> SampleProfileCountField;
        
        private System.Nullable<int> TotalAppCountField;
        
        private System.Nullable<int> UninstalledProfileCountField;
        
        private bool VPNConfiguredField;
        
        private bool WiFiConfiguredField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ActiveAppCount {
            get {
                return this.ActiveAppCountField;
            }
            set {
                this.ActiveAppCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ActiveCertCount {
            get {
                return this.ActiveCertCountField;
            }
            set {
                this.ActiveCertCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> AllProfilesAssigned {
            get {
                return this.AllProfilesAssignedField;
            }
            set {
                this.AllProfilesAssignedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> CertificateCount {
            get {
                return this.CertificateCountField;
            }
            set {
                this.CertificateCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentCarrier {
            get {
                return this.CurrentCarrierField;
            }
            set {
                this.CurrentCarrierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentMCC {
            get {
                return this.CurrentMCCField;
            }
            set {
                this.CurrentMCCField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentMNC {
            get {
                return this.CurrentMNCField;
            }
            set {
                this.CurrentMNCField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> DataProtectionEnabled {
            get {
                return this.DataProtectionEnabledField;
            }
            set {
                this.DataProtectionEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> DataRoamingEnabled {
            get {
                return this.DataRoamingEnabledField;
            }
            set {
                this.DataRoamingEnabledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EmailConfigured {
            get {
                return this.EmailConfiguredField;
            }
            set {
                this.EmailConfiguredField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ExpiringCertCount {
            get {
                return this.ExpiringCertCountField;
            }
            set {
                this.ExpiringCertCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> HasBlockLevel {
            get {
                return this.HasBlockLevelField;
            }
            set {
                this.HasBlockLevelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> HasFileLevel {
            get {
                return this.HasFileLevelField;
            }
            set {
                this.HasFileLevelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HomeCarrier {
            get {
                return this.HomeCarrierField;
            }
            set {
                this.HomeCarrierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HomeMCC {
            get {
                return this.HomeMCCField;
            }
            set {
                this.HomeMCCField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HomeMNC {
            get {
                return this.HomeMNCField;
            }
            set {
                this.HomeMNCField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> IsCompromised {
            get {
                return this.IsCompromisedField;
            }
            set {
                this.IsCompromisedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> IsRoaming {
            get {
                return this.IsRoamingField;
            }
            set {
                this.IsRoamingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastApplicationListScan {
            get {
                return this.LastApplicationListScanField;
            }
            set {
                this.LastApplicationListScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastCertificateScan {
            get {
                return this.LastCertificateScanField;
            }
            set {
                this.LastCertificateScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastConfigurationProfileScan {
            get {
                return this.LastConfigurationProfileScanField;
            }
            set {
                this.LastConfigurationProfileScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastDeviceInformationScan {
            get {
                return this.LastDeviceInformationScanField;
            }
            set {
                this.LastDeviceInformationScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastProvisioningProfileScan {
            get {
                return this.LastProvisioningProfileScanField;
            }
            set {
                this.LastProvisioningProfileScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastRestrictionsScan {
            get {
                return this.LastRestrictionsScanField;
            }
            set {
                this.LastRestrictionsScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSIMCardChange {
            get {
                return this.LastSIMCardChangeField;
            }
            set {
                this.LastSIMCardChangeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> LastSIMCardChange30 {
            get {
                return this.LastSIMCardChange30Field;
            }
            set {
                this.LastSIMCardChange30Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastSecurityScan {
            get {
                return this.LastSecurityScanField;
            }
            set {
                this.LastSecurityScanField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> MDMBrokenLast {
            get {
                return this.MDMBrokenLastField;
            }
            set {
                this.MDMBrokenLastField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> MDMBrokenLast30 {
            get {
                return this.MDMBrokenLast30Field;
            }
            set {
                this.MDMBrokenLast30Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> MDMManaged {
            get {
                return this.MDMManagedField;
            }
            set {
                this.MDMManagedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> OSIsCompliant {
            get {
                return this.OSIsCompliantField;
            }
            set {
                this.OSIsCompliantField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> PasscodeCompliant {
            get {
                return this.PasscodeCompliantField;
            }
            set {
                this.PasscodeCompliantField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> PasscodeCompliantWithProfiles {
            get {
                return this.PasscodeCompliantWithProfilesField;
            }
            set {
                this.PasscodeCompliantWithProfilesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> PasscodePresent {
            get {
                return this.PasscodePresentField;
            }
            set {
                this.PasscodePresentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ProfileCount {
            get {
                return this.ProfileCountField;
            }
            set {
                this.ProfileCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> SampleProfileCount {
            get {
                return this.SampleProfileCountField;
            }
            set {
                this.SampleProfileCountField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> TotalAppCount {
            get {
                return this.TotalAppCountField;
            }
            set {
                this.TotalAppCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> UninstalledProfileCount {
            get {
                return this.UninstalledProfileCountField;
            }
            set {
                this.UninstalledProfileCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool VPNConfigured {
            get {
                return this.VPNConfiguredField;
            }
            set {
                this.VPNConfiguredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool WiFiConfigured {
            get {
                return this.WiFiConfiguredField;
            }
            set {
                this.WiFiConfiguredField = value;
            }
        }
    }
}

#pragma warning restore 1591
