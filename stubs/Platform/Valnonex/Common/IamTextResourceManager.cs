// Stand-in for the application platform: the text resources of the platform's modules (no resources here: a key stands for itself).
using System.Globalization;

namespace Valnonex.Common
{
    public class IamTextResourceManager
    {
        public static IamTextResourceManager CurrentManager { get; } = new IamTextResourceManager();

        /// <summary>The language of the current thread's UI culture.</summary>
        public string CurrentLanguage => CultureInfo.CurrentUICulture.Name;

        /// <summary>The text of the key in the module's resources; none are held here, so the key itself.</summary>
        public string GetText(string module, string key, string language) => key;
    }
}
