// Stand-in for the application platform: JSON (de)serialization of data contracts.
using System.IO;
using System.Text;

namespace Valnonex.Common.Json
{
    public class DataContractJsonSerializer
    {
        public string ToJson(object value)
        {
            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(value.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public T GetJsonData<T>(string json)
        {
            var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return (T)serializer.ReadObject(stream);
        }
    }
}
