/*
 * Groups three boolean switches and a customization prefix string; a settings carrier with no
 * behavior.
 */
namespace Valnonex.Pandora.Contracts
{
    public class CustomizationSettings
    {
        /// <summary>
        /// Development mode
        /// </summary>
        public bool IsDevMode { get; set; }

        /// <summary>
        /// Free-form text; nothing here checks its format.
        /// </summary>
        public string CustomizationPrefix { get; set; }

        public bool HasReferenceDb { get; set; }

        public bool IsCustomizationMode { get; set; }
    }
}
