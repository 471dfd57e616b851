// Stand-in for the application platform: a ticket-like activity of the service manager, by its object ID.
using System;
using System.Collections.Generic;
using Stubs.Data;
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
    }
}
