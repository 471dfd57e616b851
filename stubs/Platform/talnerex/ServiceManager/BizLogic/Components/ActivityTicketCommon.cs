// Stand-in for the application platform: a ticket-like activity of the service manager, by its object ID.
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;

namespace talnerex.ServiceManager.BizLogic.Components
{
    public abstract class ActivityTicketCommon
    {
        protected ActivityTicketCommon(Guid objectId, string typeName)
        {
            ObjectId = objectId;
            TypeName = typeName;
        }

        public Guid ObjectId { get; }

        /// <summary>The object type the activity is now.</summary>
        public string TypeName { get; private set; }

        /// <summary>
        /// Turns the activity into an object of another type: its row moves from the table of its type to the
        /// target type's table, and TypeID columns of its fragments get the target type.
        /// </summary>
        public void Transmute(Guid targetTypeId, bool keepFragments)
        {
            string target = SPSDataEngineSchemaReader.TypeGetNameFromID(targetTypeId) ?? throw new ArgumentException("Unknown object type " + targetTypeId, nameof(targetTypeId));
            var id = new Dictionary<string, object> { { "@id", ObjectId }, { "@type", targetTypeId } };
            if (Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM " + Asql.Quote(TypeName) + " WHERE ID = @id", id)) == 0)
                throw new InvalidOperationException("No " + TypeName + " object " + ObjectId);
            SqlDb.Execute("DELETE FROM " + Asql.Quote(TypeName) + " WHERE ID = @id", id);
            SqlDb.Execute("INSERT INTO " + Asql.Quote(target) + " (ID) VALUES (@id)", id);
            foreach (var cls in SPSDataEngineSchemaReader.ObjectClasses)
            {
                var columns = SqlDb.Columns(cls.Name);
                if (columns.Contains("TypeID") && columns.Contains("Expression-ObjectID"))
                    SqlDb.Execute("UPDATE " + Asql.Quote(cls.Name) + " SET TypeID = @type WHERE [Expression-ObjectID] = @id", id);
            }
            TypeName = target;
        }

        /// <summary>Writes the ticket values of a new activity on its SPSActivityClassBase and SPSCommonClassBase rows.</summary>
        public void FillCommonProperties(TicketBaseInfo info, SPSObject entity) => UpdateCommonProperties(info, entity);

        /// <summary>Writes the given (non-null) ticket values on the activity's SPSActivityClassBase and SPSCommonClassBase rows.</summary>
        public void UpdateCommonProperties(TicketBaseInfo info, SPSObject entity)
        {
            DataRow activity = entity["SPSActivityClassBase"];
            Set(activity, "SLA", info.SLA);
            Set(activity, "OLA", info.OLA);
            Set(activity, "RecipientRole", info.ResponsibleRole);
            Set(activity, "Initiator", info.User);
            Set(activity, "QueueProfile", info.QueueProfile);
            Set(entity["SPSCommonClassBase"], "State", info.State);
        }

        /// <summary>Writes category and template of a new incident; the user becomes the initiator when none is set.</summary>
        public static void FillSPSActivityClassIncident(IncidentInfo info, Guid userId, SPSObject entity)
        {
            DataRow activity = entity["SPSActivityClassBase"];
            Set(activity, "Category", info.Category);
            Set(entity["SPSActivityClassIncident"], "QuickCall", info.Template);
            if (activity != null && activity.Table.Columns.Contains("Initiator") && !(activity["Initiator"] is Guid initiator && initiator != Guid.Empty))
                activity["Initiator"] = info.User != Guid.Empty ? info.User : userId;
        }

        private static void Set(DataRow row, string column, object value)
        {
            if (row != null && value != null && row.Table.Columns.Contains(column)) row[column] = value;
        }
    }
}
