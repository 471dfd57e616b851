using System;
using System.IO;
using System.Xml.Serialization;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// The readable fields of a certificate file (XML, one element with the fields as attributes).
    /// Reading a file checks nothing: whether a certificate grants anything is the licensing
    /// engine's decision.
    /// </summary>
    [XmlRoot("Certificate")]
    public class Certificate : ICertificate
    {
        [XmlAttribute] public string ID { get; set; }
        [XmlAttribute] public DateTime CreationDate { get; set; }
        [XmlAttribute] public DateTime ValidUntil { get; set; }
        [XmlAttribute] public string LicenseKey { get; set; }
        [XmlAttribute] public string UniqueInstallationID { get; set; }
        [XmlAttribute] public int Count { get; set; }
        [XmlAttribute] public string Option { get; set; }
        [XmlAttribute] public string Product { get; set; }
        [XmlAttribute] public string CustomerName { get; set; }
        [XmlAttribute] public bool Eval { get; set; }

        /// <summary>The product name the certificate is sorted and reported by.</summary>
        [XmlIgnore] public string KnownProduct => Product ?? "";

        public static Certificate LoadCertificate(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return (Certificate)new XmlSerializer(typeof(Certificate)).Deserialize(stream);
        }
    }
}
