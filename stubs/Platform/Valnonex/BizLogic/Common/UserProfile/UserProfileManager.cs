// Stand-in for the application platform: the signed-in users' profile settings, kept in memory.
using System;
using System.Collections.Generic;

namespace Valnonex.BizLogic.Common.UserProfile
{
    public class UserProfileManager
    {
        private readonly Dictionary<Guid, int> _languages = new Dictionary<Guid, int>();

        public static UserProfileManager Instance { get; } = new UserProfileManager();

        /// <summary>Sets the current user's language (a supported language's ID).</summary>
        public void ChangeUserLanguage(int languageId)
        {
            var user = talnerex.SPS.Security.SpsPrincipal.Current;
            if (user == null) throw new InvalidOperationException("No signed-in user.");
            lock (_languages) _languages[user.Identity.UserFragmentID] = languageId;
        }

        /// <summary>The language a user chose; null when none.</summary>
        public int? GetUserLanguage(Guid userFragmentId)
        {
            lock (_languages) return _languages.TryGetValue(userFragmentId, out int id) ? id : (int?)null;
        }
    }
}
