// Stand-in for the application platform: the profile settings of the signed-in user.
namespace Valnonex.BizLogic.Common.UserProfile
{
    public class UserProfile
    {
        public UserProfile(UserLanguage consoleLanguage)
        {
            ConsoleLanguage = consoleLanguage;
        }

        public UserLanguage ConsoleLanguage { get; }
    }
}
