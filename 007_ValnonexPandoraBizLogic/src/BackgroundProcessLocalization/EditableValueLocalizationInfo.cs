using System.Linq;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Class stores all data for have a localized message edit-able.
    /// This calss will be json serialized and stored into message field of background 
    /// process's information.
    /// The json serialized information will be utilized for storing update protected information
    /// for localization of the message of the background process information.
    /// </summary>
    internal sealed class EditableValueLocalizationInfo
    {
        /// <summary>
        /// The name of the assembly, where the the resource key is exisiting
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// Key of resource wich needed to be translated
        /// </summary>
        public string ResourceKey { get; set; }

        /// <summary>
        /// Arguments of the string are templated
        /// </summary>
        public string[] Arguments { get; set; }

        /// <summary>
        /// Check is arguments are available
        /// </summary>
        [JsonIgnore]
        internal bool Templated => Arguments != null && Arguments.Any();
    }
}
