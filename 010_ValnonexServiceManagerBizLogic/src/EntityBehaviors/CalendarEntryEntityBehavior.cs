/*
 * Keeps holiday calendar entries at whole dates and refreshes the escalation caches when entries
 * change. OnSaving truncates From and To to midnight, moving late-evening times to the next day.
 * OnSaved and OnRemoving both look up the country of the entry's holiday. They then refresh that
 * country's cached holidays and the cached item of each service time profile in the same country.
 * Database access goes through a provider resolved on first use.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using static talnerex.ServiceManager.BizLogic.EscalationManager;
using Valnonex.ServiceManager.BizLogic.Entities;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    /// <summary>
    /// Behavior for CalendarEntry - Holiday
    /// </summary>
    public class CalendarEntryEntityBehavior : GenericEntityBehavior<CalendarEntryRecord>
    {
        private IDependencyResolver _resolver;

        private IDbProvider _dbProvider;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="resolver"> Resolver</param>
        public CalendarEntryEntityBehavior(IDependencyResolver resolver)
        {
            this._resolver = resolver;
        }

        /// <summary>
        /// Resolves IDbProvider on the first access and reuses that instance afterwards.
        /// </summary>
        private IDbProvider DbProvider => this._dbProvider ?? (this._dbProvider = this._resolver.Get<IDbProvider>());

        /// <inheritdoc />
        public override void OnSaving(CalendarEntryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            dbRecord.CalendarEntryBase.From = FixTimeZoneShift(dbRecord.CalendarEntryBase.From);
            dbRecord.CalendarEntryBase.To = FixTimeZoneShift(dbRecord.CalendarEntryBase.To);
        }

        /// <inheritdoc />
        public override void OnSaved(CalendarEntryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);

            var country = this.GetCountry(dbRecord.CalendarEntryBase.Holiday);

            EscalationManagerCache.Instance.UpdateCountryHolidayCachedItem(country);
            // Profiles are matched by country alone, so every profile of that country has its
            // cached item refreshed.
            InvalidateStpCacheForCountry(country);
        }

        /// <inheritdoc />
        public override void OnRemoving(CalendarEntryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);

            var country = this.GetCountry(dbRecord.CalendarEntryBase.Holiday);

            EscalationManagerCache.Instance.UpdateCountryHolidayCachedItem(country);
            InvalidateStpCacheForCountry(country);
        }

        private void InvalidateStpCacheForCountry(int country)
        {
            var serviceTimeProfiles = DbProvider.GetData("SVMServiceTimeProfileClassBase",
                "[Expression-ObjectID] as ObjectID",
                new QueryOptions
                {
                    WhereExpression = "Country = @Country",
                    Parameters = new[]
                    {
                        new FilterExpressionParameter
                            {Name = "@Country", Type = talnerex.SPS.DataLayer.Schema.AttributeType.Integer, Value = country}
                    },
                    Unsecure = true,
                },
                row => row.Field<Guid?>("ObjectID"));

            // Rows with a null ObjectID are skipped.
            foreach (var stp in serviceTimeProfiles)
            {
                if (stp != null) EscalationManagerCache.Instance.UpdateServiceTimeProfileCachedItem(stp.Value);
            }
        }

        /// <summary>
        /// Returns -1 when the holiday row has no Country, and 0 when no row matches, because
        /// FirstOrDefault of an empty int sequence is 0; either value is still passed to the cache
        /// updates.
        /// </summary>
        private int GetCountry(Guid holidayId)
        {
            var countries = DbProvider.GetData("SVMHolidayClass", "Country",
                new QueryOptions
                {
                    WhereExpression = "ID = @HolidayID",
                    Parameters = new[]
                    {
                        new FilterExpressionParameter
                            {Name = "@HolidayID", Type = talnerex.SPS.DataLayer.Schema.AttributeType.Guid, Value = holidayId}
                    },
                    Unsecure = true,
                },
                row => row.Field<int?>("Country") ?? -1);

            return countries.FirstOrDefault();
        }

        private static DateTime? FixTimeZoneShift(DateTime? date)
        {
            if (date.HasValue)
            {
                var toFix = date.GetValueOrDefault();
                // An hour above 18 means 19:00 or later: 23:30 on day 4 becomes 00:00 on day 5,
                // while 18:59 on day 4 becomes 00:00 on day 4.
                if (toFix.Hour > 18)
                {
                    toFix = toFix.AddDays(1);
                }

                // The new DateTime has no time part and Kind Unspecified; a null input is returned
                // as null.
                return new DateTime(toFix.Year, toFix.Month, toFix.Day);
            }

            return null;
        }
    }
}
