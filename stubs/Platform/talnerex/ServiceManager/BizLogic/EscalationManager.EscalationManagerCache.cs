// Stand-in for the application platform: the escalation calendar's cache of service time profiles, read from the data layer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace talnerex.ServiceManager.BizLogic
{
    public partial class EscalationManager
    {
        /// <summary>
        /// A profile is the object's row in SVMServiceTimeProfileClassBase (TimeZoneShift in minutes, when the
        /// column exists) and its SLMConfigClassBase rows (WeekDayNumber, StartTime, EndTime). Country holidays
        /// are not cached by the stand-in, so updating them only drops the profiles.
        /// </summary>
        public class EscalationManagerCache
        {
            public static EscalationManagerCache Instance { get; } = new EscalationManagerCache();

            private readonly ConcurrentDictionary<Guid, ServiceTimeProfile> _profiles = new ConcurrentDictionary<Guid, ServiceTimeProfile>();

            /// <summary>The profile, or null when there is none with the ID.</summary>
            public ServiceTimeProfile GetServiceTimeProfile(Guid profileId)
            {
                if (_profiles.TryGetValue(profileId, out ServiceTimeProfile cached)) return cached;
                ServiceTimeProfile profile = Load(profileId);
                if (profile != null) _profiles[profileId] = profile;
                return profile;
            }

            public void UpdateServiceTimeProfileCachedItem(Guid profileId) => _profiles.TryRemove(profileId, out _);

            public void UpdateCountryHolidayCachedItem(int country) => _profiles.Clear();

            private static ServiceTimeProfile Load(Guid profileId)
            {
                var p = new Dictionary<string, object> { { "@id", profileId } };
                if (!SqlDb.TableExists("SVMServiceTimeProfileClassBase")) return null;
                DataTable main = SqlDb.Query("SELECT * FROM SVMServiceTimeProfileClassBase WHERE [Expression-ObjectID] = @id", p);
                if (main.Rows.Count == 0) return null;
                var shift = main.Columns.Contains("TimeZoneShift") && !(main.Rows[0]["TimeZoneShift"] is DBNull)
                    ? TimeSpan.FromMinutes(Convert.ToDouble(main.Rows[0]["TimeZoneShift"])) : TimeSpan.Zero;
                var periods = SqlDb.TableExists("SLMConfigClassBase")
                    ? SqlDb.Query("SELECT WeekDayNumber, StartTime, EndTime FROM SLMConfigClassBase WHERE [Expression-ObjectID] = @id", p).Rows.Cast<DataRow>()
                        .Where(r => !(r["WeekDayNumber"] is DBNull) && !(r["StartTime"] is DBNull) && !(r["EndTime"] is DBNull))
                        .Select(r => new KeyValuePair<DayOfWeek, WorkingPeriod>((DayOfWeek)(Convert.ToInt32(r["WeekDayNumber"]) % 7),
                            new WorkingPeriod { StartTime = Convert.ToInt32(r["StartTime"]), EndTime = Convert.ToInt32(r["EndTime"]) }))
                    : Enumerable.Empty<KeyValuePair<DayOfWeek, WorkingPeriod>>();
                return new ServiceTimeProfile(profileId, shift, periods);
            }
        }
    }
}
