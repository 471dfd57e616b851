// Stand-in for the legacy service manager engine of the platform: creates and closes tickets in the data layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Data;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// A new activity is an object of the type the ticket type names, with its SPSCommonClassBase row (State New, TypeID)
    /// and its SPSActivityClassBase row (TicketNumber "T-n" counted over the activities, CreatedDate, Initiator, Category,
    /// Impact, Urgency, Priority, RecipientRole, SLA, Queue when the columns exist), and an empty fragment of each other
    /// single class of its type (SchemaObjectTypeClass), as the platform gives a new object. Closing sets State Closed and
    /// the comments as solution.
    /// </summary>
    public class TicketService : ITicketService
    {
        private static readonly Dictionary<TicketType, string> TypeNames = new Dictionary<TicketType, string>
        {
            { TicketType.Ticket, "SPSActivityTypeTicket" }, { TicketType.Incident, "SPSActivityTypeIncident" },
            { TicketType.ServiceRequest, "SPSActivityTypeServiceRequest" }, { TicketType.Task, "SPSActivityTypeBase" },
            { TicketType.Problem, "SPSActivityTypeGroupTicket" }, { TicketType.Change, "SVMChangeRequestType" },
        };

        public Guid CreateActivity(TicketType type, TicketCreateInfo createInfo)
        {
            if (createInfo == null) throw new ArgumentNullException(nameof(createInfo));
            Guid typeId = SPSDataEngineSchemaReader.TypeGetIDFromName(TypeNames[type]);
            if (typeId == Guid.Empty) throw new InvalidOperationException("Unknown activity type " + TypeNames[type]);
            Guid objectId = createInfo.ObjectID == Guid.Empty ? Guid.NewGuid() : createInfo.ObjectID;
            SPSObject activity = ObjectRequest.CreateObject(typeId, objectId);
            foreach (var c in activity.ConfigurationItem.RelatedClassesSingleMandatory.Concat(activity.ConfigurationItem.RelatedClassesSingleOptional))
                _ = activity[c.Name];
            Set(activity, "SPSCommonClassBase", "State", (int)ActivityState.New);
            Set(activity, "SPSCommonClassBase", "TypeID", typeId);
            Set(activity, "SPSCommonClassBase", "UsedInType", objectId);
            long count = Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM SPSActivityClassBase", null));
            Set(activity, "SPSActivityClassBase", "TicketNumber", "T-" + (count + 1));
            Set(activity, "SPSActivityClassBase", "CreatedDate", DateTime.UtcNow);
            Set(activity, "SPSActivityClassBase", "Initiator", createInfo.User);
            Set(activity, "SPSActivityClassBase", "Category", createInfo.Category);
            Set(activity, "SPSActivityClassBase", "Impact", createInfo.Impact);
            Set(activity, "SPSActivityClassBase", "Urgency", createInfo.Urgency);
            Set(activity, "SPSActivityClassBase", "Priority", Components.ActivityCommon.GetPriorityFromImpactAndUrgency(createInfo.Impact, createInfo.Urgency));
            Set(activity, "SPSActivityClassBase", "RecipientRole", createInfo.ResponsibleRole);
            Set(activity, "SPSActivityClassBase", "SLA", createInfo.SLA);
            Set(activity, "SPSActivityClassBase", "Queue", createInfo.QueueProfile);
            activity.Update();
            return objectId;
        }

        public void Close(CloseIncidentsInfo info, AddJournalEntryInfo journalEntry)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            var p = new Dictionary<string, object> { { "@id", info.Id } };
            object state = SqlDb.Scalar("SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = @id", p);
            if (state == null) throw new InvalidOperationException("No activity " + info.Id);
            if (Convert.ToInt32(state) == (int)ActivityState.Closed)
            {
                if (info.SkipFailIfAlreadyClosed) return;
                throw new InvalidOperationException("The activity " + info.Id + " is closed already.");
            }
            SqlDb.Execute("UPDATE SPSCommonClassBase SET State = @state WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", info.Id }, { "@state", (int)ActivityState.Closed } });
            if (SqlDb.Columns("SPSActivityClassBase").Contains("Solution"))
                SqlDb.Execute("UPDATE SPSActivityClassBase SET Solution = @solution WHERE [Expression-ObjectID] = @id", new Dictionary<string, object> { { "@id", info.Id }, { "@solution", info.Comments } });
        }

        private static void Set(SPSObject activity, string className, string column, object value)
        {
            var row = activity[className];
            if (row != null && row.Table.Columns.Contains(column)) row[column] = value is Guid id && id == Guid.Empty ? DBNull.Value : value ?? DBNull.Value;
        }
    }
}
