// Stand-in for the application platform: the description of an operation parameter.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Valnonex.Services.Description.Contracts
{
    public class ParameterInfo
    {
        public JToken Type { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ApiParameterSource Source { get; set; }
    }
}
