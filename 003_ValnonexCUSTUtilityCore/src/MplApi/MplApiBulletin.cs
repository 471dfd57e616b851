/*
 * A bulletin message with kind, display flags, publication and expiry times, subject and text,
 * shaped for both XML and data-contract serialization. Kind itself is hidden from both
 * serializers. KindValue carries it as an int under the name Kind, and ToString prefixes the
 * subject with the kind's description text.
 */
namespace Valnonex.CUSTUtility.Core.MplApi
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Web;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract]
    public class MplApiBulletin
    {
        public enum MessageKind
        {
            None,
            SchemaViewer,
            [Description("Enterprise Service Management")]   ServiceStore,
            [Description("Unified Endpoint Management")]     Empirum,
            Marketplace,
            MyWorkspace,
            [Description("Endpoint Security")]               EndpointSecurity,
            Compliance,
            Silverback,
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public MessageKind Kind;

        [XmlAttribute]
        [DataMember]
        public int Id = 0;

        [XmlAttribute]
        [DataMember]
        public bool TextisHtml;

        [XmlAttribute]
        [DataMember]
        public bool Highlighted;

        [XmlAttribute]
        [DataMember]
        public int FixedHeight;

        [DataMember]
        public DateTime? Published;

        [DataMember]
        public DateTime? Expired;

        [DataMember]
        public string Subject;

        [DataMember]
        public string Text;

        [XmlAttribute(AttributeName = "Kind")]
        [DataMember(Name = "Kind")]
        public int KindValue
        {
            get { return (int)Kind; }
            // The cast does not validate, so an integer with no matching member is stored as that
            // raw value.
            set { Kind = (MessageKind)value; }
        }

        public MplApiBulletin(MessageKind kind, bool textIsHtml, string text, bool highlighted = false, int fixedHeight = 0)
        {
            Kind        = kind;
            TextisHtml  = textIsHtml;
            Text        = text;
            Highlighted = highlighted;
            FixedHeight = fixedHeight;
        }

        public override string ToString()
        {
            // A null Subject concatenates as empty, giving the kind text followed by a colon and a
            // space.
            return Kind.ToString(EnumStringChoice.Description) + ": " + Subject;
        }
    }
}
