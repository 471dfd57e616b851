/*
 * DeviceEntity carries one device record between the client and a data-contract service under the
 * contract name "DeviceEntity" in the namespace given on the class, extending BaseEntity with
 * twelve device fields. Each value sits in a private backing field, and a matching public property
 * marked as a data member exposes it. On assignment, a setter stores the value and calls the
 * inherited RaisePropertyChanged with the property's name, but only when the new value is a
 * different reference from the stored one. When the serializer fills the properties, those setters
 * run too, so each such assignment passes through the same check.
 */
namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.M42DeviceService {
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="DeviceEntity", Namespace="www.air-watch.com/services/entitytransport")]
    public class DeviceEntity : BaseEntity {
        
        /// <summary>
        /// The OptionalField attribute on every backing field lets deserialization succeed when a
        /// field is absent from the serialized data; the field then keeps its default of null.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActivationCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AssetNumberField;
        
        /// <summary>
        /// DeviceCategory is a DeviceCategoryList object rather than text, so replacing it with
        /// another instance counts as a change even if that instance holds the same entries.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private DeviceCategoryList DeviceCategoryField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeviceExtendedFieldField;
        
        /// <summary>
        /// This group link and the location link use different reference types, EntityReference
        /// here and ConcurrentEntityReference below, so the two cannot be assigned to each other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private EntityReference DeviceGroupReferenceField;
        
        /// <summary>
        /// DeviceType holds an EntityKey object, so the setter compares it by reference, not by the
        /// value of the key.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private EntityKey DeviceTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeviceUidField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FriendlyNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ConcurrentEntityReference LocationReferenceField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageBodyField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhoneNumberField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SerialNumberField;
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ActivationCode {
            get {
                return this.ActivationCodeField;
            }
            set {
                // The check compares references, not contents: assigning a string equal in text to
                // the stored one but held in a separate instance still stores it and raises the
                // notification, while assigning the same instance, or null when already null, does
                // nothing.
                if ((object.ReferenceEquals(this.ActivationCodeField, value) != true)) {
                    this.ActivationCodeField = value;
                    // The name passed here is the property's own name, so anything listening for
                    // changes sees "ActivationCode", not the name of the backing field.
                    this.RaisePropertyChanged("ActivationCode");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AssetNumber {
            get {
                return this.AssetNumberField;
            }
            set {
                // Setting AssetNumber from null to "A1" raises one notification; setting that same
                // string object again raises none, because both references match.
                if ((object.ReferenceEquals(this.AssetNumberField, value) != true)) {
                    this.AssetNumberField = value;
                    this.RaisePropertyChanged("AssetNumber");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public DeviceCategoryList DeviceCategory {
            get {
                return this.DeviceCategoryField;
            }
            set {
                if ((object.ReferenceEquals(this.DeviceCategoryField, value) != true)) {
                    this.DeviceCategoryField = value;
                    this.RaisePropertyChanged("DeviceCategory");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceExtendedField {
            get {
                return this.DeviceExtendedFieldField;
            }
            set {
                // DeviceExtendedField is plain text, so the setter does not look inside its
                // contents before storing and notifying.
                if ((object.ReferenceEquals(this.DeviceExtendedFieldField, value) != true)) {
                    this.DeviceExtendedFieldField = value;
                    this.RaisePropertyChanged("DeviceExtendedField");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public EntityReference DeviceGroupReference {
            get {
                return this.DeviceGroupReferenceField;
            }
            set {
                // Replacing the group reference with a new EntityReference object raises the
                // notification even when both objects refer to the same group.
                if ((object.ReferenceEquals(this.DeviceGroupReferenceField, value) != true)) {
                    this.DeviceGroupReferenceField = value;
                    this.RaisePropertyChanged("DeviceGroupReference");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public EntityKey DeviceType {
            get {
                return this.DeviceTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.DeviceTypeField, value) != true)) {
                    this.DeviceTypeField = value;
                    this.RaisePropertyChanged("DeviceType");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceUid {
            get {
                return this.DeviceUidField;
            }
            set {
                // DeviceUid follows the same rule: setting it to null clears it and notifies only
                // if a value was stored before.
                if ((object.ReferenceEquals(this.DeviceUidField, value) != true)) {
                    this.DeviceUidField = value;
                    this.RaisePropertyChanged("DeviceUid");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FriendlyName {
            get {
                return this.FriendlyNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FriendlyNameField, value) != true)) {
                    this.FriendlyNameField = value;
                    this.RaisePropertyChanged("FriendlyName");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ConcurrentEntityReference LocationReference {
            get {
                return this.LocationReferenceField;
            }
            set {
                // The location reference is checked by reference identity like the other
                // object-typed properties, so changes made inside the stored instance raise
                // nothing here.
                if ((object.ReferenceEquals(this.LocationReferenceField, value) != true)) {
                    this.LocationReferenceField = value;
                    this.RaisePropertyChanged("LocationReference");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageBody {
            get {
                return this.MessageBodyField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageBodyField, value) != true)) {
                    this.MessageBodyField = value;
                    this.RaisePropertyChanged("MessageBody");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PhoneNumber {
            get {
                return this.PhoneNumberField;
            }
            set {
                // Setting PhoneNumber from null to "" stores the empty string and raises the
                // notification, since null and an empty string are different references.
                if ((object.ReferenceEquals(this.PhoneNumberField, value) != true)) {
                    this.PhoneNumberField = value;
                    this.RaisePropertyChanged("PhoneNumber");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                // SerialNumber is the last of the twelve properties, and each of them pairs a
                // backing field with a setter guarded in the same way, so a new field needs all
                // three parts: an optional backing field, a data member property and a guarded
                // setter that passes its own name.
                if ((object.ReferenceEquals(this.SerialNumberField, value) != true)) {
                    this.SerialNumberField = value;
                    this.RaisePropertyChanged("SerialNumber");
                }
            }
        }
    }
}
#pragma warning restore 1591
