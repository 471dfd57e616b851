// Stand-in for the application platform: the signed-in users' profile settings, kept in memory.
using System;
using System.Collections.Generic;

namespace Valnonex.BizLogic.Common.UserProfile
{
    public class UserProfileManager
    {
        private readonly Dictionary<Guid, Guid> _languages = new Dictionary<Guid, Guid>();

        public static UserProfileManager Instance { get; } = new UserProfileManager();

        /// <summary>Sets the current user's language (a supported language's ID).</summary>
        public void ChangeUserLanguage(Guid languageId)
        {
            var user = talnerex.SPS.Security.SpsPrincipal.Current;
            if (user == null) throw new InvalidOperationException("No signed-in user.");
            lock (_languages) _languages[user.Identity.UserFragmentID] = languageId;
        }

        /// <summary>The current user's profile: the chosen language (one of the configured console languages), else the thread's culture.</summary>
        public UserProfile GetUserProfile()
        {
            var user = talnerex.SPS.Security.SpsPrincipal.Current;
            Guid? language = user == null ? null : GetUserLanguage(user.Identity.UserFragmentID);
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            var chosen = language.HasValue
                ? System.Linq.Enumerable.FirstOrDefault(talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.ConsoleSupportLanguages, l => l.ID == language.Value)
                : null;
            if (chosen != null) culture = chosen.Language;
            return new UserProfile(new UserLanguage(culture));
        }

        /// <summary>The language a user chose; null when none.</summary>
        public Guid? GetUserLanguage(Guid userFragmentId)
        {
            lock (_languages) return _languages.TryGetValue(userFragmentId, out Guid id) ? id : (Guid?)null;
        }
    }
}
