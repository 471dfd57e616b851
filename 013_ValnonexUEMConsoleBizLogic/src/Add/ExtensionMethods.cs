/*
 * Builds the semicolon-separated schedule string for a rollout scheduler. It returns an empty
 * string for an immediate, indefinite rollout. Otherwise it writes a fixed prefix, a start date
 * and time, an end code with an end date and time, and a fixed suffix. Dates come out as
 * MM/dd/yyyy HH:mm in en-US culture.
 */
using System;
using System.Linq;
using System.Text;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
namespace Valnonex.UEMConsole.BizLogic.Add
{
    public static class ExtensionMethods
    {
        public static string GetScheduleString(this SchedulerDomain scheduler)
        {
            // No schedule is written when the rollout starts immediately and never ends.
            if (scheduler.RolloutStartMode == UEMAssignmentGroupRolloutStartmodeDomain.Immediately &&
                scheduler.RolloutEndMode == UEMAssignmentGroupRolloutEndmodeDomain.Indefinitely)
            {
                return string.Empty;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("00:00;00:00;0;");
                if (scheduler.RolloutStartMode == UEMAssignmentGroupRolloutStartmodeDomain.DateTime)
                {
                    // For a DateTime start, RolloutStartValueUTC must hold a value; the UTC time
                    // is converted by the settings provider before formatting.
                    var starttime = ServiceStoreUEMSettingsProvider.ConvertDateTimeToEmpirumLocalDateTime(scheduler.RolloutStartValueUTC.Value);
                    // The en-US culture keeps the month/day order and the slash separators the
                    // same whatever the current culture is.
                    var startStr = starttime.ToString("MM/dd/yyyy HH:mm;", new System.Globalization.CultureInfo("en-US"));
                    sb.Append(startStr);
                }
                else
                {
                    // Any other start mode uses yesterday at 00:00, a start that already lies in
                    // the past.
                    var date= DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy 00:00;", new System.Globalization.CultureInfo("en-US"));
                    sb.Append(date);
                }

                if (scheduler.RolloutEndMode == UEMAssignmentGroupRolloutEndmodeDomain.DateTime)
                {
                    var endtime= ServiceStoreUEMSettingsProvider.ConvertDateTimeToEmpirumLocalDateTime(scheduler.RolloutEndValueUTC.Value);
                    var endStr = endtime.ToString("MM/dd/yyyy HH:mm;", new System.Globalization.CultureInfo("en-US"));
                    // Code 4 comes before an explicit, converted end date.
                    sb.Append("4;");
                    sb.Append(endStr);
                }
                else
                {
                    // Any other end mode writes code 1 and today at 23:59.
                    var end= DateTime.Today.ToString("MM/dd/yyyy 23:59;", new System.Globalization.CultureInfo("en-US"));
                    sb.Append("1;");
                    sb.Append(end);
                }
                sb.Append("1;0;0;0;1;1;00:00;0");
                return sb.ToString();
            }

            
        }
        
    }
}
