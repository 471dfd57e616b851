using Valnonex.Contracts.Common.Security;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Storage for user info and calendar entries.
    /// </summary>
    public interface IUserProfileRepository
    {
        /// <summary>
        /// Gets the user info.
        /// </summary>
        /// <returns>The user info.</returns>
        UserInfo GetUserInfo(Guid userId = default(Guid));

        /// <summary>
        /// Updates the user info.
        /// </summary>
        /// <param name="info">Info.</param>
        void SaveUserInfo(UserInfo info);

        /// <summary>
        /// Gets all available calendar entries for current user.
        /// </summary>
        /// <returns>The calendar entries.</returns>
        /// <param name="dateFrom">Grand period from.</param>
        /// <param name="dateTo">Grand period to.</param>
        CalendarEntryInfo[] GetCalendarEntries(Guid userId, DateTime? dateFrom, DateTime? dateTo);
    }
}
