// Stand-in for the application platform: a language of the user interface.
using System.Globalization;

namespace Valnonex.BizLogic.Common.UserProfile
{
    public class UserLanguage
    {
        public UserLanguage(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }
    }
}
