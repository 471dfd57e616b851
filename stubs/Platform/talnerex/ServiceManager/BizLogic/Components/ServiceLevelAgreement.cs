// Stand-in for the legacy service manager engine of the platform: choice of service level agreements (rows of SVCServiceLevelAgreementClassBase).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace talnerex.ServiceManager.BizLogic.Components
{
    /// <summary>
    /// An agreement suits a ticket when its TicketType column (when present and set) is the ticket's type and its
    /// Category column (when present and set) is the ticket's category; the tightest is the one with the
    /// shortest SolutionTime (minutes, when the column exists).
    /// </summary>
    public static class ServiceLevelAgreement
    {
        public static SuitableSlaList GetSuitableSLAsForTicket(TicketInfo ticket)
        {
            if (!SqlDb.TableExists("SVCServiceLevelAgreementClassBase")) return new SuitableSlaList(Enumerable.Empty<Guid>());
            DataTable table = SqlDb.Query("SELECT * FROM SVCServiceLevelAgreementClassBase", null);
            bool Matches(DataRow row, string column, object value) =>
                !table.Columns.Contains(column) || row[column] is DBNull || Equals(Convert.ToString(row[column]), Convert.ToString(value));
            return new SuitableSlaList(table.Rows.Cast<DataRow>()
                .Where(r => Matches(r, "TicketType", (int)ticket.TicketType) && Matches(r, "Category", ticket.Category))
                .OrderBy(r => table.Columns.Contains("SolutionTime") && !(r["SolutionTime"] is DBNull) ? Convert.ToDouble(r["SolutionTime"]) : double.MaxValue)
                .Select(r => (Guid)r["ID"]));
        }

        /// <summary>The service level ticket kind of a ticket type (its enum value).</summary>
        public static int ConvertTicketTypeToServiceTicketsType(TicketType ticketType) => (int)ticketType;

        /// <summary>The service level ticket kind of an activity type name.</summary>
        public static int GetServiceLevelTicketTypeByTypeName(string typeName)
        {
            switch (typeName)
            {
                case "SPSActivityTypeTicket": return (int)TicketType.Ticket;
                case "SPSActivityTypeServiceRequest": return (int)TicketType.ServiceRequest;
                case "SPSActivityTypeBase": return (int)TicketType.Task;
                case "SPSActivityTypeGroupTicket": return (int)TicketType.Problem;
                case "SVMChangeRequestType": return (int)TicketType.Change;
                default: return (int)TicketType.Incident;
            }
        }

        /// <summary>
        /// The points are the start plus the agreement's ReactionTime and SolutionTime (minutes, columns of
        /// SVCServiceLevelAgreementClassBase) plus the paused minutes; a time of 0 is reported as a zero value.
        /// </summary>
        public static EscalationPointsInfo CalculateEscalationPoints(Guid agreementId, int priority, int ticketType, DateTime start, PausingPeriod[] pausingPeriods)
        {
            var result = new EscalationPointsInfo();
            if (!SqlDb.TableExists("SVCServiceLevelAgreementClassBase")) return result;
            DataTable table = SqlDb.Query("SELECT * FROM SVCServiceLevelAgreementClassBase WHERE ID = @id", new Dictionary<string, object> { { "@id", agreementId } });
            if (table.Rows.Count == 0) return result;
            int paused = pausingPeriods?.Sum(p => p.PausedMinutes) ?? 0;
            double? Minutes(string column) => table.Columns.Contains(column) && !(table.Rows[0][column] is DBNull) ? Convert.ToDouble(table.Rows[0][column]) : (double?)null;
            double? reaction = Minutes("ReactionTime"), solution = Minutes("SolutionTime");
            if (reaction == 0) result.ReactionPointZeroValue = true;
            else if (reaction.HasValue) result.ReactionPoint = start.AddMinutes(reaction.Value + paused);
            if (solution == 0) result.SolutionPointZeroValue = true;
            else if (solution.HasValue) result.SolutionPoint = start.AddMinutes(solution.Value + paused);
            return result;
        }
    }
}
