/*
 * Describes one parameter by name, type code and array flag. Include makes Json.NET write a
 * ParameterType of 0 and an IsArray of false instead of leaving them out as defaults.
 */
using Valnonex.Pandora.Contracts.DynamicOperations;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.Help
{
    public class ASqlParameter
    {
        public string Name { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ParameterType { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsArray { get; set; }
    }
}
