using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using static talnerex.ServiceManager.BizLogic.EscalationManager;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Thin wrapper over the escalation manager cache; every method throws ArgumentException naming
    /// profileID when the profile is not cached.
    /// </summary>
    internal class ServiceTimeProfileService : IServiceTimeProfileService
    {
        /// <summary>
        /// Gets the timezone shift of the provided service time profile.
        /// </summary>
        /// <param name="profileID">The Service time profile ID.</param>
        /// <returns>The service time profile timezone shift.</returns>
        /// <exception cref="ArgumentException">Thrown when the service time profile does not exist.</exception>
        public TimeSpan GetProfileTimeZoneShift(Guid profileID)
        {
            // A missing profile and a missing shift both end in the same not-found exception.
            TimeSpan? timeZoneShift = GetServiceTimeProfile(profileID)?.TimeZoneShift;
            if (!timeZoneShift.HasValue) throw StpNotFoundException(nameof(profileID), profileID);
            return timeZoneShift.Value;
        }

        /// <summary>
        /// Gets the working hours of the provided day of the week by evaluating its working conditions.
        /// </summary>
        /// <param name="profileID">The Service time profile ID.</param>
        /// <param name="dayOfWeek">The day of the week.</param>
        /// <returns>List of working hours of the provided day of the week.</returns>
        public IReadOnlyList<Valnonex.ServiceManager.Contracts.DataContracts.WorkingPeriod> GetDayWorkingHours(Guid profileID, DayOfWeek dayOfWeek)
        {
            ServiceTimeProfile profile = GetServiceTimeProfile(profileID);
            if (profile == null) throw StpNotFoundException(nameof(profileID), profileID);

            // Null periods are passed through as a null result rather than an empty list.
            IReadOnlyList<talnerex.ServiceManager.BizLogic.EscalationManager.WorkingPeriod> periods = profile.GetWorkingHours(dayOfWeek);
                
            // Converts internal periods to the contract type, keeping only start and end times.
            return periods?.Select(ConvertToPublicWorkingPeriod).ToArray();
        }

        /// <summary>
        /// Converts a Date & Time from STP time to UTC, based on the selected timezone.
        /// </summary>
        /// <param name="profileID">The Service time profile ID.</param>
        /// <param name="profileDate">The date which needs to be converted from STP to UTC.</param>
        /// <returns>A DateTime in UTC corresponding to the given Date & Time from STP.</returns>
        public DateTime CastProfileTimeToUtcTime(Guid profileID, DateTime profileDate)
        {
            // The ?? throw only fires for a missing profile, because the conversion returns a
            // non-nullable DateTime.
            return GetServiceTimeProfile(profileID)?
                       .CastProfileTimeToUtcTime(profileDate)
                   ?? throw StpNotFoundException(nameof(profileID), profileID);
        }

        /// <summary>
        /// Converts a UTC Date & Time to STP time, based on the selected timezone.
        /// </summary>
        /// <param name="profileID">The Service time profile ID.</param>
        /// <param name="utcDate">The UTC date which needs to be converted from UTC to STP.</param>
        /// <returns>A DateTime in STP corresponding to the given UTC Date & Time.</returns>
        public DateTime CastUtcTimeToProfileTime(Guid profileID, DateTime utcDate)
        {
            return GetServiceTimeProfile(profileID)?
                   .CastUtcTimeToProfileTime(utcDate)
                   ?? throw StpNotFoundException(nameof(profileID), profileID);
        }

        /// <summary>
        /// Calculates the number of working minutes between two UTC time ranges based on the given service time profile.
        /// </summary>
        /// <param name="profileID">The Service time profile ID.</param>
        /// <param name="startDateUtc">The start date of the time range in UTC.</param>
        /// <param name="endDateUtc">The end date of the time range in UTC.</param>
        /// <returns>The total number of working minutes between the specified UTC dates.</returns>
        public int GetWorkingMinutesBetweenUtc(Guid profileID, DateTime startDateUtc, DateTime endDateUtc)
        {
            // The int result lifts to int? through ?., so the throw applies only when the profile
            // lookup returns null.
            return GetServiceTimeProfile(profileID)?
                   .GetWorkingMinutesBetweenUtc(startDateUtc, endDateUtc)
                   ?? throw StpNotFoundException(nameof(profileID), profileID);
        }

        private static ServiceTimeProfile GetServiceTimeProfile(Guid profileID) => EscalationManagerCache.Instance.GetServiceTimeProfile(profileID);

        private static Valnonex.ServiceManager.Contracts.DataContracts.WorkingPeriod ConvertToPublicWorkingPeriod(talnerex.ServiceManager.BizLogic.EscalationManager.WorkingPeriod period) => new Valnonex.ServiceManager.Contracts.DataContracts.WorkingPeriod(period.StartTime, period.EndTime);

        /// <summary>
        /// Returned, not thrown, so callers can use it in throw expressions.
        /// </summary>
        private static ArgumentException StpNotFoundException(string argName, Guid profileID) => new ArgumentException($"Service Time Profile with ID {profileID} does not exist.", argName);
    }
}
