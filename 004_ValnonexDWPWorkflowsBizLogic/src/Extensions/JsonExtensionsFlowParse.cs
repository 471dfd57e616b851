/*
 * Deserializes flow JSON with one shared serializer built once in the static constructor. Its
 * settings write indented output, read and write enums as strings and dates in ISO form, and use
 * FlowActivityItemConverter so activity items come back as their concrete subclasses.
 */
using Valnonex.Common.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class JsonExtensionsFlowParse
    {
        static JsonExtensionsFlowParse()
        {
            JsonSerializer = new NewtonSoftJsonSerializer(new JsonAdapterProvider())
            {
                Settings = new JsonSerializerSettings {
                    Formatting = Formatting.Indented,
                    Converters = { new StringEnumConverter(), new Newtonsoft.Json.Converters.IsoDateTimeConverter(), new FlowActivityItemConverter() }
                }
            };
        }

        /// <summary>
        /// Shared by all calls and assigned only in the static constructor.
        /// </summary>
        private static NewtonSoftJsonSerializer JsonSerializer { get; }

        public static T FromFlowJson<T>(this string json) where T : class
        {
            return JsonSerializer.Deserialize<T>(json);
        }
    }
}
