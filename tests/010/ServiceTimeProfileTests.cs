/*
 * Checks the service time profile service. It covers working hours per weekday in minutes after
 * midnight, the profile's time zone shift, conversion from profile time to UTC, and working
 * minutes between two UTC instants. It also stores a Saturday span that runs past midnight through
 * the record repository and checks that the part after midnight is kept as a Sunday row. An
 * unknown profile key is refused.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.BizLogic.Services;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Service time profiles (working hours, time zone shift, working minutes).</summary>
    public class ServiceTimeProfileTests : Part010Fixture
    {
        /// <summary>The service (an internal class of the module) as the container builds it.</summary>
        private IServiceTimeProfileService Profiles =>
            (IServiceTimeProfileService)Container.Get(typeof(JournalService).Assembly.GetType("Valnonex.ServiceManager.BizLogic.Services.ServiceTimeProfileService", true));

        [Fact]
        public void WorkingHoursAndMinutesFollowTheProfile()
        {
            var service = Profiles;

            // Times are minutes after midnight: 480 is 08:00 and 1020 is 17:00. Sunday has no span
            // at all.
            var monday = service.GetDayWorkingHours(Profile, DayOfWeek.Monday).Single();
            Assert.Equal(480, monday.StartTime);
            Assert.Equal(1020, monday.EndTime);
            Assert.Empty(service.GetDayWorkingHours(Profile, DayOfWeek.Sunday));
            // A shift of one hour turns 09:00 profile time into 08:00 UTC.
            Assert.Equal(TimeSpan.FromHours(1), service.GetProfileTimeZoneShift(Profile));
            Assert.Equal(new DateTime(2026, 12, 14, 8, 0, 0), service.CastProfileTimeToUtcTime(Profile, new DateTime(2026, 12, 14, 9, 0, 0)));

            // Friday 16:00 UTC (17:00 profile time, the end of the day) to Monday 08:00 UTC (09:00): one working hour on Monday
            Assert.Equal(60, service.GetWorkingMinutesBetweenUtc(Profile, new DateTime(2026, 12, 11, 16, 0, 0), new DateTime(2026, 12, 14, 8, 0, 0)));
        }

        [Fact]
        public void ASaturdaySpanPastMidnightContinuesOnSunday()
        {
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<ServiceTimeProfileRecord>(ServiceTimeProfileRecord.TypeName);
            var record = repository.Get(Profile);
            // CreateFragment adds a working-time row to the loaded record. Modify then stores the
            // changed record.
            var saturday = record.WorkingTimes.CreateFragment();
            saturday.WeekDayNumber = 6;
            saturday.Weekday = "Saturday";
            // The span runs from 1320 (22:00) to 1560, which is 120 minutes past midnight (1560 −
            // 1440). That remainder is expected as a Sunday row with WeekDayNumber 0 and EndTime
            // 120.
            saturday.StartTime = 1320;
            saturday.EndTime = 1560;
            repository.Modify(record);

            Assert.Equal("Sunday", Scalar($"SELECT Weekday FROM SLMConfigClassBase WHERE [Expression-ObjectID] = '{Profile}' AND WeekDayNumber = 0 AND EndTime = 120"));
        }

        [Fact]
        public void AnUnknownProfileIsRefused()
        {
            var service = Profiles;
            // A fresh random key matches no profile, so the call throws ArgumentException.
            Assert.Throws<ArgumentException>(() => service.GetProfileTimeZoneShift(Guid.NewGuid()));
        }
    }
}
