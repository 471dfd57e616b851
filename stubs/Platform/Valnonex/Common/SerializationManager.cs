// Stand-in for the application platform.
using System.IO;
using System.Xml.Serialization;
namespace Valnonex.Common
{
    /// <summary>XML serialization of data objects to and from strings.</summary>
    public static class SerializationManager
    {
        public static string SerializeToString<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T DeserializeFromString<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
