// Stand-in for the legacy service manager engine of the platform: common rules of activities (priority, roles and workspaces from categories, ticket types).
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.Contracts.Platform.Journal;

namespace talnerex.ServiceManager.BizLogic.Components
{
    /// <summary>
    /// Categories are rows of SPSScCategoryClassBase (Parent, DefaultRecipientRole, Workspace); a value missing on a
    /// category is taken from its parents. The stand-in has no escalation engine: escalation points are left as
    /// they are.
    /// </summary>
    public static class ActivityCommon
    {
        /// <summary>Impact and urgency 1 (high) to 3 (low) give priority 1 to 5.</summary>
        public static int GetPriorityFromImpactAndUrgency(int impact, int urgency) => Math.Max(1, Math.Min(5, impact + urgency - 1));

        public static void SetEscalationPoints(SPSObject activity, EscalationCalculations calculations)
        {
        }

        public static TicketType? GetTicketTypeFromTypeId(Guid typeId)
        {
            if (typeId == SVMConst.TicketTypeId) return TicketType.Ticket;
            if (typeId == SVMConst.IncidentTypeId) return TicketType.Incident;
            if (typeId == SVMConst.ServiceRequestTypeId) return TicketType.ServiceRequest;
            return null;
        }

        public static Guid GetDirectRoleFromCategory(Guid category) => CategoryValue(category, "DefaultRecipientRole", false);

        public static Guid GetRoleFromCategory(Guid category) => CategoryValue(category, "DefaultRecipientRole", true);

        public static Guid GetWorkspaceFromCategory(Guid category) => CategoryValue(category, "Workspace", true);

        /// <summary>
        /// A journal entry of the given type when the attribute of the object's SPSActivityClassBase row was changed
        /// and not yet saved (parameters "old" and "new" name the objects of the class), else null.
        /// </summary>
        public static JournalEntry GetJournalEntryIfValueChanged(SPSObject activity, string targetClass, int entryType, string attribute)
        {
            DataRow row = activity["SPSActivityClassBase"];
            if (row == null || row.RowState != DataRowState.Modified || !row.HasVersion(DataRowVersion.Original)) return null;
            object before = row[attribute, DataRowVersion.Original], after = row[attribute, DataRowVersion.Current];
            if (Equals(before, after)) return null;
            var entry = new JournalEntry(activity.ObjectID, activity.TypeID, entryType);
            Guid classId = SPSDataEngineSchemaReader.ClassGetIDFromName(targetClass);
            entry.Parameters.Add(before is Guid b ? new JournalEntryDataObjectParameter("old", classId, b) : (JournalEntryParameterBase)new JournalEntryParameter("old", null));
            entry.Parameters.Add(after is Guid a ? new JournalEntryDataObjectParameter("new", classId, a) : (JournalEntryParameterBase)new JournalEntryParameter("new", null));
            return entry;
        }

        /// <summary>Links the assets and services of the activity's initiator; the stand-in keeps no such relations, so nothing is added.</summary>
        public static void AddRelatedAssetsServices(SPSObject activity)
        {
        }

        private static Guid CategoryValue(Guid category, string column, bool inherit)
        {
            var seen = new HashSet<Guid>();
            while (category != Guid.Empty && seen.Add(category) && SqlDb.TableExists("SPSScCategoryClassBase"))
            {
                DataTable table = SqlDb.Query("SELECT * FROM SPSScCategoryClassBase WHERE ID = @id", new Dictionary<string, object> { { "@id", category } });
                if (table.Rows.Count == 0 || !table.Columns.Contains(column)) return Guid.Empty;
                if (table.Rows[0][column] is Guid value && value != Guid.Empty) return value;
                if (!inherit || !table.Columns.Contains("Parent") || !(table.Rows[0]["Parent"] is Guid parent)) return Guid.Empty;
                category = parent;
            }
            return Guid.Empty;
        }
    }
}
