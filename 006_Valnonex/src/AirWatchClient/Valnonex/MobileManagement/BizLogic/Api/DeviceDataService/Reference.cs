namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GPSCoordinateEntity", Namespace="www.air-watch.com/services/entitytransport")]
    public class GPSCoordinateEntity : BaseEntity {
        
        private System.Nullable<decimal> ElevationField;
        
        private System.Nullable<decimal> LatitudeField;
        
        private System.Nullable<decimal> LongitudeField;
        
        private string NoteField;
        
        private System.Nullable<System.DateTime> SampleTimeField;
        
        private System.Nullable<decimal> SpeedField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Elevation {
            get {
                return this.ElevationField;
            }
            set {
                this.ElevationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Latitude {
            get {
                return this.LatitudeField;
            }
            set {
                this.LatitudeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Longitude {
            get {
                return this.LongitudeField;
            }
            set {
                this.LongitudeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Note {
            get {
                return this.NoteField;
            }
            set {
                this.NoteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> SampleTime {
            get {
                return this.SampleTimeField;
            }
            set {
                this.SampleTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Speed {
            get {
                return this.SpeedField;
            }
            set {
                this.SpeedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="BaseEntity", Namespace="www.air-watch.com/framework/services/entitytransport")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DeviceEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(PicklistItem))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DeviceCategoryList))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(EntityReference))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ConcurrentEntityReference))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DeviceMetricEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(AdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WLANAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(BluetoothAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ActiveSyncAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WWANAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GPSCoordinateEntity))]
    public class BaseEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.EntityKey IdField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.EntityKey Id {
            get {
                return this.IdField;
            }
            set {
                this.IdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceEntity", Namespace="www.air-watch.com/services/entitytransport")]
    public class DeviceEntity : BaseEntity {
        
        private string ActivationCodeField;
        
        private string AssetNumberField;
        
        private DeviceCategoryList DeviceCategoryField;
        
        private string DeviceExtendedFieldField;
        
        private EntityReference DeviceGroupReferenceField;
        
        private EntityKey DeviceTypeField;
        
        private string DeviceUidField;
        
        private string FriendlyNameField;
        
        private string IsEnrolledField;
        
        private ConcurrentEntityReference LocationReferenceField;
        
        private string MessageBodyField;
        
        private string PhoneNumberField;
        
        private string SerialNumberField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ActivationCode {
            get {
                return this.ActivationCodeField;
            }
            set {
                this.ActivationCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AssetNumber {
            get {
                return this.AssetNumberField;
            }
            set {
                this.AssetNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceCategoryList DeviceCategory {
            get {
                return this.DeviceCategoryField;
            }
            set {
                this.DeviceCategoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceExtendedField {
            get {
                return this.DeviceExtendedFieldField;
            }
            set {
                this.DeviceExtendedFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityReference DeviceGroupReference {
            get {
                return this.DeviceGroupReferenceField;
            }
            set {
                this.DeviceGroupReferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey DeviceType {
            get {
                return this.DeviceTypeField;
            }
            set {
                this.DeviceTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceUid {
            get {
                return this.DeviceUidField;
            }
            set {
                this.DeviceUidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FriendlyName {
            get {
                return this.FriendlyNameField;
            }
            set {
                this.FriendlyNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IsEnrolled {
            get {
                return this.IsEnrolledField;
            }
            set {
                this.IsEnrolledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConcurrentEntityReference LocationReference {
            get {
                return this.LocationReferenceField;
            }
            set {
                this.LocationReferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageBody {
            get {
                return this.MessageBodyField;
            }
            set {
                this.MessageBodyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber {
            get {
                return this.PhoneNumberField;
            }
            set {
                this.PhoneNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                this.SerialNumberField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="PicklistItem", Namespace="www.air-watch.com/framework/services/entitytransport")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DeviceCategoryList))]
    public class PicklistItem : BaseEntity {
        
        private string DescriptionField;
        
        private int SortOrderField;
        
        private string TextField;
        
        private string ValueField;
        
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
        public int SortOrder {
            get {
                return this.SortOrderField;
            }
            set {
                this.SortOrderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Text {
            get {
                return this.TextField;
            }
            set {
                this.TextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceCategoryList", Namespace="www.air-watch.com/services/entitytransport/picklistitem")]
    public class DeviceCategoryList : PicklistItem {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="EntityReference", Namespace="www.air-watch.com/framework/services/entitytransport")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ConcurrentEntityReference))]
    public class EntityReference : BaseEntity {
        
        private string NameField;
        
        private string ReferenceTypeField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ReferenceType {
            get {
                return this.ReferenceTypeField;
            }
            set {
                this.ReferenceTypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConcurrentEntityReference", Namespace="www.air-watch.com/framework/services/entitytransport")]
    public class ConcurrentEntityReference : EntityReference {
        
        private ConcurrencyIdentifier ReferenceConcurrencyIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ConcurrencyIdentifier ReferenceConcurrencyId {
            get {
                return this.ReferenceConcurrencyIdField;
            }
            set {
                this.ReferenceConcurrencyIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceMetricEntity", Namespace="www.air-watch.com/services/entitytransport")]
    public class DeviceMetricEntity : BaseEntity {
        
        private string ACLineStatusField;
        
        private long AvailablePageFileField;
        
        private long AvailablePhysicalMemoryField;
        
        private long AvailableVirtualMemoryField;
        
        private int BackupBatteryFlagField;
        
        private int BackupBatteryFullLifeTimeField;
        
        private double BackupBatteryLifePercentageField;
        
        private int BackupBatteryLifeTimeField;
        
        private int BackupBatteryVoltageMVField;
        
        private int BatteryAverageCurrentField;
        
        private int BatteryAverageIntervalField;
        
        private int BatteryCurrent_mAField;
        
        private string BatteryFlagField;
        
        private int BatteryFullLifeTimeField;
        
        private double BatteryLifePercentageField;
        
        private int BatteryLifeTimeField;
        
        private int BatteryTemperatureFField;
        
        private int BatteryVoltageMVField;
        
        private int BatterymAHourConsumedField;
        
        private int MemoryLoadField;
        
        private long TotalPageFileField;
        
        private long TotalPhysicalMemoryField;
        
        private long TotalVirtualMemoryField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ACLineStatus {
            get {
                return this.ACLineStatusField;
            }
            set {
                this.ACLineStatusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long AvailablePageFile {
            get {
                return this.AvailablePageFileField;
            }
            set {
                this.AvailablePageFileField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long AvailablePhysicalMemory {
            get {
                return this.AvailablePhysicalMemoryField;
            }
            set {
                this.AvailablePhysicalMemoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long AvailableVirtualMemory {
            get {
                return this.AvailableVirtualMemoryField;
            }
            set {
                this.AvailableVirtualMemoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BackupBatteryFlag {
            get {
                return this.BackupBatteryFlagField;
            }
            set {
                this.BackupBatteryFlagField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BackupBatteryFullLifeTime {
            get {
                return this.BackupBatteryFullLifeTimeField;
            }
            set {
                this.BackupBatteryFullLifeTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double BackupBatteryLifePercentage {
            get {
                return this.BackupBatteryLifePercentageField;
            }
            set {
                this.BackupBatteryLifePercentageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BackupBatteryLifeTime {
            get {
                return this.BackupBatteryLifeTimeField;
            }
            set {
                this.BackupBatteryLifeTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BackupBatteryVoltageMV {
            get {
                return this.BackupBatteryVoltageMVField;
            }
            set {
                this.BackupBatteryVoltageMVField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryAverageCurrent {
            get {
                return this.BatteryAverageCurrentField;
            }
            set {
                this.BatteryAverageCurrentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryAverageInterval {
            get {
                return this.BatteryAverageIntervalField;
            }
            set {
                this.BatteryAverageIntervalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryCurrent_mA {
            get {
                return this.BatteryCurrent_mAField;
            }
            set {
                this.BatteryCurrent_mAField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BatteryFlag {
            get {
                return this.BatteryFlagField;
            }
            set {
                this.BatteryFlagField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryFullLifeTime {
            get {
                return this.BatteryFullLifeTimeField;
            }
            set {
                this.BatteryFullLifeTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double BatteryLifePercentage {
            get {
                return this.BatteryLifePercentageField;
            }
            set {
                this.BatteryLifePercentageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryLifeTime {
            get {
                return this.BatteryLifeTimeField;
            }
            set {
                this.BatteryLifeTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryTemperatureF {
            get {
                return this.BatteryTemperatureFField;
            }
            set {
                this.BatteryTemperatureFField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatteryVoltageMV {
            get {
                return this.BatteryVoltageMVField;
            }
            set {
                this.BatteryVoltageMVField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BatterymAHourConsumed {
            get {
                return this.BatterymAHourConsumedField;
            }
            set {
                this.BatterymAHourConsumedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MemoryLoad {
            get {
                return this.MemoryLoadField;
            }
            set {
                this.MemoryLoadField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalPageFile {
            get {
                return this.TotalPageFileField;
            }
            set {
                this.TotalPageFileField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalPhysicalMemory {
            get {
                return this.TotalPhysicalMemoryField;
            }
            set {
                this.TotalPhysicalMemoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalVirtualMemory {
            get {
                return this.TotalVirtualMemoryField;
            }
            set {
                this.TotalVirtualMemoryField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AdapterEntity", Namespace="www.air-watch.com/services/entitytransport/Device")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WLANAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(BluetoothAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ActiveSyncAdapterEntity))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(WWANAdapterEntity))]
    public class AdapterEntity : BaseEntity {
        
        private string DescriptionField;
        
        private System.Nullable<System.DateTime> LastSeenField;
        
        private MacAddressEntity MacAddressField;
        
        private string TypeKeyField;
        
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
        public System.Nullable<System.DateTime> LastSeen {
            get {
                return this.LastSeenField;
            }
            set {
                this.LastSeenField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MacAddressEntity MacAddress {
            get {
                return this.MacAddressField;
            }
            set {
                this.MacAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeKey {
            get {
                return this.TypeKeyField;
            }
            set {
                this.TypeKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="WLANAdapterEntity", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class WLANAdapterEntity : AdapterEntity {
        
        private Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddressField;
        
        private string LocationNameField;
        
        private string SSIDField;
        
        private int SignalStrengthField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddress {
            get {
                return this.IpAddressField;
            }
            set {
                this.IpAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocationName {
            get {
                return this.LocationNameField;
            }
            set {
                this.LocationNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SSID {
            get {
                return this.SSIDField;
            }
            set {
                this.SSIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SignalStrength {
            get {
                return this.SignalStrengthField;
            }
            set {
                this.SignalStrengthField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="BluetoothAdapterEntity", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class BluetoothAdapterEntity : AdapterEntity {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActiveSyncAdapterEntity", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class ActiveSyncAdapterEntity : AdapterEntity {
        
        private Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddressField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddress {
            get {
                return this.IpAddressField;
            }
            set {
                this.IpAddressField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="WWANAdapterEntity", Namespace="www.air-watch.com/services/entitytransport/Device")]
    public class WWANAdapterEntity : AdapterEntity {
        
        private string APNField;
        
        private string CarrierSettingsVersionField;
        
        private System.Nullable<CellularTechnologyTransport> CellularTechnologyField;
        
        private string CircuitCardIDField;
        
        private string CurrentMobileCountryCodeField;
        
        private string CurrentMobileNetworkCodeField;
        
        private string CurrentOperatorField;
        
        private System.Nullable<bool> DataRoamingEnabledField;
        
        private string HomeMobileCountryCodeField;
        
        private string HomeMobileNetworkCodeField;
        
        private string IMEIField;
        
        private Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddressField;
        
        private string ModemFirmwareVersionField;
        
        private string PhoneNumberField;
        
        private int SignalStrengthField;
        
        private string SubscriberIDField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string APN {
            get {
                return this.APNField;
            }
            set {
                this.APNField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CarrierSettingsVersion {
            get {
                return this.CarrierSettingsVersionField;
            }
            set {
                this.CarrierSettingsVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<CellularTechnologyTransport> CellularTechnology {
            get {
                return this.CellularTechnologyField;
            }
            set {
                this.CellularTechnologyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CircuitCardID {
            get {
                return this.CircuitCardIDField;
            }
            set {
                this.CircuitCardIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentMobileCountryCode {
            get {
                return this.CurrentMobileCountryCodeField;
            }
            set {
                this.CurrentMobileCountryCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentMobileNetworkCode {
            get {
                return this.CurrentMobileNetworkCodeField;
            }
            set {
                this.CurrentMobileNetworkCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentOperator {
            get {
                return this.CurrentOperatorField;
            }
            set {
                this.CurrentOperatorField = value;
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
        public string HomeMobileCountryCode {
            get {
                return this.HomeMobileCountryCodeField;
            }
            set {
                this.HomeMobileCountryCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HomeMobileNetworkCode {
            get {
                return this.HomeMobileNetworkCodeField;
            }
            set {
                this.HomeMobileNetworkCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IMEI {
            get {
                return this.IMEIField;
            }
            set {
                this.IMEIField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.IPAddress IpAddress {
            get {
                return this.IpAddressField;
            }
            set {
                this.IpAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ModemFirmwareVersion {
            get {
                return this.ModemFirmwareVersionField;
            }
            set {
                this.ModemFirmwareVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber {
            get {
                return this.PhoneNumberField;
            }
            set {
                this.PhoneNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SignalStrength {
            get {
                return this.SignalStrengthField;
            }
            set {
                this.SignalStrengthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SubscriberID {
            get {
                return this.SubscriberIDField;
            }
            set {
                this.SubscriberIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConcurrencyIdentifier", Namespace="www.air-watch.com/framework/services/entitytransport")]
    public class ConcurrencyIdentifier : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Guid ValueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Guid Value {
            get {
                return this.ValueField;
            }
            set {
                this.ValueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MacAddressEntity", Namespace="http://schemas.datacontract.org/2004/07/WanderingWiFi.Framework.Entity")]
    public class MacAddressEntity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private byte[] _valueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public byte[] _value {
            get {
                return this._valueField;
            }
            set {
                this._valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="IPAddress", Namespace="http://schemas.datacontract.org/2004/07/System.Net")]
    public class IPAddress : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private long m_AddressField;
        
        private AddressFamily m_FamilyField;
        
        private int m_HashCodeField;
        
        private ushort[] m_NumbersField;
        
        private long m_ScopeIdField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long m_Address {
            get {
                return this.m_AddressField;
            }
            set {
                this.m_AddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public AddressFamily m_Family {
            get {
                return this.m_FamilyField;
            }
            set {
                this.m_FamilyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int m_HashCode {
            get {
                return this.m_HashCodeField;
            }
            set {
                this.m_HashCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ushort[] m_Numbers {
            get {
                return this.m_NumbersField;
            }
            set {
                this.m_NumbersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long m_ScopeId {
            get {
                return this.m_ScopeIdField;
            }
            set {
                this.m_ScopeIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ApplicationOverviewTransport", Namespace="www.air-watch.com/services/entitytransport")]
    public class ApplicationOverviewTransport : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ApplicationNameField;
        
        private int ApprovedField;
        
        private string BundleIdentifierField;
        
        private long BundleSizeField;
        
        private EntityKey CategoryIdField;
        
        private bool DeployedByAirwatchField;
        
        private long DynamicSizeField;
        
        private System.DateTime FirstSeenField;
        
        private bool IsPublishedField;
        
        private System.DateTime LastSeenField;
        
        private string PublishedByField;
        
        private long TotalSizeField;
        
        private string VersionField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ApplicationName {
            get {
                return this.ApplicationNameField;
            }
            set {
                this.ApplicationNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Approved {
            get {
                return this.ApprovedField;
            }
            set {
                this.ApprovedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BundleIdentifier {
            get {
                return this.BundleIdentifierField;
            }
            set {
                this.BundleIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long BundleSize {
            get {
                return this.BundleSizeField;
            }
            set {
                this.BundleSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey CategoryId {
            get {
                return this.CategoryIdField;
            }
            set {
                this.CategoryIdField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DeployedByAirwatch {
            get {
                return this.DeployedByAirwatchField;
            }
            set {
                this.DeployedByAirwatchField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long DynamicSize {
            get {
                return this.DynamicSizeField;
            }
            set {
                this.DynamicSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime FirstSeen {
            get {
                return this.FirstSeenField;
            }
            set {
                this.FirstSeenField = value;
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
        public System.DateTime LastSeen {
            get {
                return this.LastSeenField;
            }
            set {
                this.LastSeenField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PublishedBy {
            get {
                return this.PublishedByField;
            }
            set {
                this.PublishedByField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalSize {
            get {
                return this.TotalSizeField;
            }
            set {
                this.TotalSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }
}
