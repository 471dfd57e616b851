using System;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Extension methods for costume classes
    /// </summary>
    internal static class EditableValueLocalizationInfoExtension
    {
        /// <summary>
        /// Serializes the localization info into message string
        /// </summary>
        /// <param name="localizableValue">Instance of <see cref="EditableValueLocalizationInfo"/></param>
        /// <returns>Json serialized string of the instance</returns>
        /// <exception cref="ArgumentNullException">localizableValue</exception>
        internal static string Serialize(this EditableValueLocalizationInfo localizableValue)
        {
            // Null is rejected so that the text "null" is never stored as a message.
            if (localizableValue == null)
            {
                throw new ArgumentNullException(nameof(localizableValue));
            }

            // The produced JSON is what GrmStringLocalizer tries to read back; the property names
            // must stay the same on both sides.
            return JsonConvert.SerializeObject(localizableValue);
        }
    }
}
