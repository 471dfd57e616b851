using Valnonex.Contracts.Common.Security;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// The current user's profile, with development, customization and admin modes on top of
    /// ownership and concurrency.
    /// </summary>
    public interface IPandoraUserProfile : IUserOwnership, IConcurrencyParticipant
    {
        /// <summary>
        /// Specifies whether the development mode (localization, relations, workflow) is enabled for this user.
        /// </summary>
        bool IsDevelopmentMode { get; }

        /// <summary>
        /// Specifies if user is security admin or superadmin or service provider admin
        /// </summary>
        bool IsM42User { get; }

        /// <summary>
        /// Specifies whether the customization mode is enabled for this service provider and user equals sudo system user
        /// </summary>
        bool IsCustomizationMode { get; }

        /// <summary>
        /// Gets the user info.
        /// </summary>
        /// <returns>The user info.</returns>
        UserInfo GetInteractiveUserInfo(Guid userId = default(Guid));

        /// <summary>
        /// Updates the user info.
        /// </summary>
        /// <param name="info">Info.</param>
        void SaveInteractiveUserInfo(UserInfo info);

        /// <summary>
        /// Gets all available calendar entries for current user.
        /// </summary>
        /// <returns>The calendar entries.</returns>
        /// <param name="dateFrom">Grand period from.</param>
        /// <param name="dateTo">Grand period to.</param>
        CalendarEntryInfo[] GetCalendarEntries(DateTime? dateFrom, DateTime? dateTo);

        /// <summary>
        /// returns true if current user has new look now
        /// </summary>
        /// <returns></returns>
        bool IsNewLook();
    }
}
