using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Enums;
using System;

namespace Valnonex.UEMConsole.BizLogic.Factories.Empirum
{
    /// <summary>
    /// Simple Factory class that creates SchedulerDTO objects in the form needed
    /// to be attached to software or install definition to indicate a schedule.
    /// </summary>
    public static class EmpirumSchedulerFactory
    {
        /// <summary>
        /// Creates SchedulerDTO objects in the form needed
        /// to be attached to software or install definition to indicate a schedule.
        /// </summary>
        /// <param name="rolloutStartArg">local rollout start time</param>
        /// <param name="rolloutEndArg">local rollout end time</param>
        /// <returns>An instance of SchedulerDTO taking into account local timezone as well as Daylight Saving Time</returns>
        public static SchedulerDomain Create(DateTime? rolloutStartArg = null, DateTime? rolloutEndArg = null)
        {
            SchedulerDomain launchSchedule;
            // Each bound is converted to UTC on its own, and a missing bound is left out so the
            // server applies its own default. ConvertTimeToUtc treats Local and Unspecified kinds
            // as local time and throws ArgumentException for a local time that falls in a
            // daylight-saving gap. For example, 10:00 local at UTC+2 becomes 08:00 UTC.
            if (rolloutStartArg != null)
            {
                //language of the OData query will specify assignment group ; thus in utc -> rollout_start_mode_date
                //if we don't pass a end date, we let Empirum provide a default value
                var rollout_start_mode_date = TimeZoneInfo.ConvertTimeToUtc((DateTime)rolloutStartArg);

                if (rolloutEndArg != null)
                {
                    var rollout_end_mode_date = TimeZoneInfo.ConvertTimeToUtc((DateTime)rolloutEndArg);
                    launchSchedule = new SchedulerDomain(UEMAssignmentGroupRolloutStartmodeDomain.Date, rollout_start_mode_date, UEMAssignmentGroupRolloutEndmodeDomain.Date, rollout_end_mode_date);
                }
                else
                {
                    launchSchedule = new SchedulerDomain(UEMAssignmentGroupRolloutStartmodeDomain.Date, rollout_start_mode_date);
                }
            }
            else
            {
                // With no start, only an end-date schedule is built, and with neither bound the
                // default SchedulerDomain is returned.
                if (rolloutEndArg != null)
                //language of the OData query should specify  assignment group
                {
                    //in utc -> rollout_end_mode_date
                    var rollout_end_mode_date = TimeZoneInfo.ConvertTimeToUtc((DateTime)rolloutEndArg);
                    launchSchedule = new SchedulerDomain(UEMAssignmentGroupRolloutEndmodeDomain.Date, rollout_end_mode_date);
                }
                else
                {
                    launchSchedule = new SchedulerDomain();
                }
            }
            return launchSchedule;
        }
    }

}
