// Stand-in for the application platform: reads a value (a JSON array or its text) as a JSON array.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.Common.Json
{
    public static class JsonArrayExtensions
    {
        /// <summary>True when the value is a JSON array or text holding one.</summary>
        public static bool TryParseJArray(this object value, out JArray array)
        {
            array = value as JArray;
            if (array != null)
                return true;
            var text = (value as JToken)?.Type == JTokenType.String ? (string)(JToken)value : value?.ToString();
            if (text == null || !text.TrimStart().StartsWith("["))
                return false;
            try
            {
                array = JArray.Parse(text);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
