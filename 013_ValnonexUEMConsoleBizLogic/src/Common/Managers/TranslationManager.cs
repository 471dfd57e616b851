using Valnonex.Resources;
using Valnonex.UEMConsole.Common.Models.Enums;

namespace Valnonex.UEMConsole.Common.Managers
{
    /// <summary>
    /// Looks up the translated text of a message key in the platform's resources.
    /// </summary>
    public static class TranslationManager
    {
        public static string GetTranslation(TranslationKey key)
        {
            return GRM.GetString(typeof(TranslationManager), key.ToString());
        }
    }
}
