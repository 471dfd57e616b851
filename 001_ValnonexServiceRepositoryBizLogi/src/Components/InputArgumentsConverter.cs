using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.Workflows.Contracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// Reads workflow arguments and bookmark inputs given as JSON.
    /// </summary>
    public class InputArgumentsConverter
    {
        /// <summary>
        /// A JSON object: one argument per property (null or empty text: none).
        /// </summary>
        public IWorkflowArgument[] ReadArgumentsFromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new IWorkflowArgument[0];
            }
            return JObject.Parse(json).Properties()
                .Select(p => (IWorkflowArgument)new WorkflowArgument(p.Name, ToValue(p.Value)))
                .ToArray();
        }

        /// <summary>
        /// JSON is read as its value; other text is the input itself.
        /// </summary>
        public object DeserializeBookmarkArgument(string serializedArgument)
        {
            try
            {
                return ToValue(JToken.Parse(serializedArgument));
            }
            catch (JsonReaderException)
            {
                return serializedArgument;
            }
        }

        private static object ToValue(JToken token)
        {
            return token is JValue value ? value.Value : token;
        }
    }
}
