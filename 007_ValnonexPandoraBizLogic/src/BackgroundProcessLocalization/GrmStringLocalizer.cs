using System;
using Newtonsoft.Json;


namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Class for localizing strings by communicating with GRM
    /// </summary>
    public sealed class GrmStringLocalizer
        : IStringLocalizer
    {
        private readonly IGlobalResourceManager _globalResourceManager;

        public GrmStringLocalizer(IGlobalResourceManager globalResourceManager)
        {
            _globalResourceManager =
                globalResourceManager ?? throw new ArgumentNullException(nameof(globalResourceManager));
        }

        /// <summary>
        /// Localized string that provided with json serialized instance of <see cref="EditableValueLocalizationInfo" />.
        /// if valueToLocalize is null (or a white space),
        ///     the provided valueToLocalize target value will return;
        /// if provided string is regular string (that does not ment to localize)
        ///     the same string will be returned,
        /// if provided string is json serialized value of <see cref="EditableValueLocalizationInfo" />
        ///      proper value will localized by localization manager an returned;
        /// </summary>
        /// <param name="valueToLocalize">Source string for localization</param>
        /// <returns>Localized string</returns>
        public string LocalizeString(string valueToLocalize)
        {
            // Null, empty and whitespace-only input is returned as given, without parsing.
            if (string.IsNullOrWhiteSpace(valueToLocalize))
            {
                return valueToLocalize;
            }
            // A null result means the text is not localization info, so the original text is shown
            // as it is.
            var result = ExtractLocalizationEquippingOrDefault(valueToLocalize);
            if (result == null)
            {
                return valueToLocalize;
            }
            string translateWithTemplate = _globalResourceManager
                .GetGlobalResourceString(result.AssemblyName, result.ResourceKey);
            // When no resource is found, the key is shown instead of the serialized JSON.
            if (translateWithTemplate == null)
            {
                return result.ResourceKey;
            }
            // The arguments fill the numbered placeholders, e.g. "{0} of {1}" with ["3","5"] gives
            // "3 of 5". A placeholder with no matching argument makes Format throw.
            return result.Templated
                ? string.Format(translateWithTemplate, result.Arguments)
                : translateWithTemplate;
        }

        /// <summary>
        /// Try to deserialize the input string into instance of <see cref="EditableValueLocalizationInfo" /> type.
        /// </summary>
        /// <param name="source">Source string for deserialization</param>
        /// <returns>Value of deserialization  or NULL if none deserialization were happened</returns>
        private EditableValueLocalizationInfo ExtractLocalizationEquippingOrDefault(string source)
        {
            // Parse errors are swallowed, so any text that is not valid JSON gives null rather
            // than an exception.
            var settings = new JsonSerializerSettings
            {
                Error = (sender, e) => e.ErrorContext.Handled = true
            };
            return JsonConvert.DeserializeObject<EditableValueLocalizationInfo>(source, settings);
        }
    }
}
