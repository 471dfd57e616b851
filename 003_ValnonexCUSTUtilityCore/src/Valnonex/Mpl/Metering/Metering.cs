/*
 * Data contracts for metering results: device, user and agent counts plus license certificates,
 * gathered into relevant and irrelevant arrays by MeteringResult. Every class is marked for
 * data-contract and XML serialization, with scalar values written as XML attributes. Boolean flags
 * go through BooleanJsonConverter, whose single static Format decides how they are written to
 * JSON. CertificateInfo stores its status as an integer and can recompute it from the expiry date.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Valnonex.CUSTUtility.Core;

namespace Valnonex.Mpl.Metering
{
	[Serializable]
	[DataContract]
	public abstract class MeteringItem
	{
		/// <summary>
		/// Status text and StatusValue are separate properties, and nothing here keeps them in
		/// step.
		/// </summary>
		[DataMember, XmlAttribute]
		public string Status { get; set; }

        [DataMember, XmlAttribute]
		public int StatusValue { get; set; }
	}

    [Serializable]
    [DataContract]
    public abstract class MeteringTotalInfo : MeteringItem
    {
        [DataMember, XmlAttribute]
        public int Total { get; set; }
    }

	[Serializable]
	[DataContract]
	public class AssetInfo : MeteringTotalInfo
	{
		[DataMember, XmlAttribute]
		public int Computer { get; set; }

		[DataMember, XmlAttribute]
		public int MobileDevice { get; set; }

        /// <summary>
        /// Gives a short summary such as "C=3, M=5"; Total and status are left out.
        /// </summary>
        public override string ToString()
        {
            return "C="+Computer+", M="+ MobileDevice;
        }
	}

	[Serializable]
	[DataContract]
	public class PersonInfo : MeteringTotalInfo
	{
		[DataMember, XmlAttribute]
        public string Type { get; set; }

		[DataMember, XmlAttribute]
		public int Person { get; set; }

		[DataMember, XmlAttribute]
		public int SystemAccount { get; set; }

        public override string ToString()
        {
            return Type + ": P=" + Person + ", SA=" + SystemAccount;
        }
	}

	[Serializable]
	[DataContract]
	public class AccessInfo : MeteringItem
	{
		/// <summary>
		/// The four access flags are read from JSON leniently, so "yes", "on" or "1" all become
		/// true.
		/// </summary>
		[DataMember, XmlAttribute, JsonConverter(typeof(BooleanJsonConverter))]
		public bool Create { get; set; }

		[DataMember, XmlAttribute, JsonConverter(typeof(BooleanJsonConverter))]
        public bool Read { get; set; }

		[DataMember, XmlAttribute, JsonConverter(typeof(BooleanJsonConverter))]
        public bool Write { get; set; }

		[DataMember, XmlAttribute, JsonConverter(typeof(BooleanJsonConverter))]
        public bool Delete { get; set; }

		[DataMember, XmlAttribute]
        public int Users { get; set; }
	}

	[Serializable]
	[DataContract]
	public class CertificateInfo
	{
		/// <summary>
		/// Exists only in memory and is left out of every serialized form.
		/// </summary>
		[IgnoreDataMember, XmlIgnore]
		public bool IsNew { get; set; }

		[DataMember, XmlAttribute]
		public string ID { get; set; }

		/// <summary>
		/// Data-contract output uses the names Created, Expires, Key and Customer, while XML
		/// attributes keep the property names.
		/// </summary>
		[DataMember(Name="Created"), XmlAttribute]
		public DateTime CreationDate { get; set; }

		[DataMember(Name="Expires"), XmlAttribute]
		public DateTime? ValidUntil { get; set; }

		[DataMember(Name="Key"), XmlAttribute]
		public string LicenseKey { get; set; }

		[DataMember, XmlAttribute]
		public string UniqueInstallationID { get; set; }

		[DataMember, XmlAttribute]
		public int Count { get; set; }

		[DataMember, XmlAttribute]
		public string Option { get; set; }

		[DataMember, XmlAttribute]
		public string Product { get; set; }

		[DataMember, XmlAttribute, JsonConverter(typeof(BooleanJsonConverter))]
        public bool Eval { get; set; }

		[DataMember(Name = "Customer"), XmlAttribute]
		public string CustomerName { get; set; }

        [DataMember, XmlAttribute]
		public int StatusValue { get; set; }

        /// <summary>
        /// A typed view over StatusValue. Only the integer is serialized, so setting Status changes
        /// what gets saved.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public CertificateStatus Status
        {
			get { return (CertificateStatus)StatusValue; }
			set { StatusValue = (int)value; }
        }

        public override string ToString()
        {
            return Product + " : " + CustomerName;
        }

        /// <summary>
        /// If the stored status is Unknown, Ok or Expired, it is recomputed from ValidUntil and
        /// written back. An expiry in the past gives value 40; no expiry or a future one gives 30.
        /// Any other stored status is returned unchanged. For example, with ValidUntil a day ago
        /// the method returns 40 and StatusValue becomes 40.
        /// </summary>
        public CertificateStatus GetStatus()
        {
            CertificateStatus result = Status;
            if (result.In(CertificateStatus.Unknown, CertificateStatus.Ok, CertificateStatus.Expired))
            {
				// ValidUntil is compared with UtcNow, so it is treated as a UTC time.
				CertificateStatus test = (CertificateStatus)(ValidUntil.HasValue && ValidUntil.Value < DateTime.UtcNow ? 40 : 30);
				Status = (CertificateStatus)(ValidUntil.HasValue && ValidUntil.Value < DateTime.UtcNow ? 40 : 30);
				return test;            
			}
            return result;
        }
	}

	[Serializable]
	[DataContract]
	public class MeteringResult
	{
		[DataMember, XmlElement]
		public AssetInfo[] RelevantDevices;

		[DataMember, XmlElement]
		public AssetInfo[] IrrelevantDevices;

		[DataMember, XmlElement]
		public PersonInfo[] RelevantUsers;

		[DataMember, XmlElement]
		public PersonInfo[] IrrelevantUsers;

		[DataMember, XmlElement]
		public AccessInfo[] RelevantAgents;

		[DataMember, XmlElement]
		public AccessInfo[] IrrelevantAgents;

		[DataMember, XmlElement]
		public CertificateInfo[] Certificates;
	}

    /// <summary>
    /// Liefert je nach Wert den Boolean als true/false, on/off, yes/no, y/n oder 1/0
    /// </summary>
    public class BooleanJsonConverter : JsonConverter
    {
        public enum BooleanFormat
        {
            [System.ComponentModel.Description("True/False")]
            TrueFalse = 0,
            [System.ComponentModel.Description("1/0")]
            OneZero = 1,
            [System.ComponentModel.Description("On/Off")]
            OnOff = 2,
            [System.ComponentModel.Description("Yes/No")]
            YesNo = 3,
            [System.ComponentModel.Description("Y/N")]
            YN = 4
        }

        /// <summary>
        /// Static and shared by every converter instance, so changing it alters output for all
        /// converted flags in the process.
        /// </summary>
        public static BooleanFormat Format = BooleanFormat.TrueFalse;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Any value that is not a bool is written as false.
            bool v = value is bool && (bool)value;

            switch (Format)
            {
                case BooleanFormat.OneZero: writer.WriteValue(v ? 1 : 0); break;
                case BooleanFormat.OnOff: writer.WriteValue(v ? "on" : "off"); break;
                case BooleanFormat.YesNo: writer.WriteValue(v ? "yes" : "no"); break;
                case BooleanFormat.YN: writer.WriteValue(v ? "y" : "n"); break;

                // TrueFalse, and any value not listed above, writes a JSON boolean.
                default: writer.WriteValue(v); break;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reading accepts every format regardless of Format. Null or blank gives false, then
            // bool text is tried, then integers, where any number above zero is true ("2" is true,
            // "-1" false), then the word forms. For example, " Yes " becomes "yes" and so true.
            if (reader.Value == null) return false;
            var value = reader.Value.ToString().ToLowerInvariant().Trim();

            if (string.IsNullOrWhiteSpace(value)) return false;
            bool result;
            if (bool.TryParse(value, out result)) return result;
            int number;
            if (int.TryParse(value, out number)) return number > 0;
            switch (value)
            {
                case "true":
                case "yes":
                case "y":
                case "on":
                case "1":
                    return true;
                case "false":
                case "no":
                case "n":
                case "off":
                case "0":
                    return false;
            }
            // Text that matches none of the forms is handed to a fresh default serializer for the
            // target type.
            return new JsonSerializer().Deserialize(reader, objectType);
        }

        /// <summary>
        /// Accepts bool and string as target types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(string);
        }
    }
}
