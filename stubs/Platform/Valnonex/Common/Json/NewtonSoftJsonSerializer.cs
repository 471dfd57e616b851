// Stand-in for the application platform: the JSON serializer over Newtonsoft.Json with configurable settings.
using Newtonsoft.Json;

namespace Valnonex.Common.Json
{
    public class NewtonSoftJsonSerializer
    {
        public NewtonSoftJsonSerializer(IJsonAdapterProvider adapterProvider)
        {
            AdapterProvider = adapterProvider;
        }

        public IJsonAdapterProvider AdapterProvider { get; }

        public JsonSerializerSettings Settings { get; set; } = new JsonSerializerSettings();

        public T Deserialize<T>(string json) => json == null ? default(T) : JsonConvert.DeserializeObject<T>(json, Settings);

        public string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);
    }
}
