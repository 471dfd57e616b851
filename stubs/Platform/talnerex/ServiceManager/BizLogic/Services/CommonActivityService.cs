// Stand-in for the legacy service manager engine of the platform: operations common to all activities, written to the data layer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.ServiceManager.Common;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.Security;
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Contracts.Platform.Journal;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// States go to SPSCommonClassBase.State (ActivityState); the responsible user and role, the read flag
    /// (NewInformationReceived), the reminder date and the ticket's relations are columns of SPSActivityClassBase;
    /// time records are rows of SPSActivityClassTimeTracking; each operation writes its journal entry. Tickets are
    /// closed automatically with a task only when SPSActivityClassBase.AutoCloseWithTask names the task.
    /// </summary>
    public class CommonActivityService : ICommonActivityService
    {
        private static Guid CurrentUser => SpsPrincipal.Current?.InteractivePrincipal?.Identity?.UserFragmentID ?? Guid.Empty;

        public int GetPriorityFromImpactAndUrgency(int impact, int urgency) => ActivityCommon.GetPriorityFromImpactAndUrgency(impact, urgency);

        public void AcceptActivities(Guid[] typeIds, Guid[] objectIds)
        {
            for (int i = 0; i < objectIds.Length; i++)
            {
                Update(objectIds[i], "SPSCommonClassBase", "State", (int)ActivityState.Accepted);
                Update(objectIds[i], "SPSActivityClassBase", "ResponsibleUser", CurrentUser);
                Journal(objectIds[i], typeIds[i], 201, null);
            }
        }

        public void TakeOverActivities(Guid[] objectIds)
        {
            foreach (Guid id in objectIds)
            {
                Update(id, "SPSActivityClassBase", "ResponsibleUser", CurrentUser);
                Update(id, "SPSCommonClassBase", "State", (int)ActivityState.InProgress);
            }
        }

        public void MarkAsReadActivities(Guid[] typeIds, Guid[] objectIds)
        {
            foreach (Guid id in objectIds) Update(id, "SPSActivityClassBase", "NewInformationReceived", 0);
        }

        public void MarkAsUnreadActivities(Guid[] typeIds, Guid[] objectIds)
        {
            foreach (Guid id in objectIds) Update(id, "SPSActivityClassBase", "NewInformationReceived", 1);
        }

        public void Postback(Guid typeId, Guid objectId, string comments, string commentsHtml)
        {
            Update(objectId, "SPSActivityClassBase", "ResponsibleUser", null);
            Update(objectId, "SPSCommonClassBase", "State", (int)ActivityState.New);
            Journal(objectId, typeId, 105, commentsHtml ?? comments);
        }

        public void Forward(Guid roleId, Guid userId, Guid olaId, ObjectDescriptor[] objects, string commentsHtml)
        {
            foreach (ObjectDescriptor target in objects)
            {
                if (roleId != Guid.Empty) Update(target.ObjectID, "SPSActivityClassBase", "RecipientRole", roleId);
                Update(target.ObjectID, "SPSActivityClassBase", "ResponsibleUser", userId == Guid.Empty ? (object)null : userId);
                if (olaId != Guid.Empty) Update(target.ObjectID, "SPSActivityClassBase", "OLA", olaId);
                Journal(target.ObjectID, target.TypeID, 104, commentsHtml);
            }
        }

        public void PauseActivities(PauseTicketsInfo info)
        {
            for (int i = 0; i < info.ObjectIds.Length; i++)
            {
                Update(info.ObjectIds[i], "SPSCommonClassBase", "State", (int)ActivityState.Paused);
                Update(info.ObjectIds[i], "SPSActivityClassBase", "ReminderDate", info.ReminderDate);
                Journal(info.ObjectIds[i], info.TypeIds[i], (int)ActivityAction.Pause, info.CommentsHtml ?? info.Comments);
            }
        }

        public void Reopen(Guid typeId, Guid objectId, string comments, string commentsHtml)
        {
            Update(objectId, "SPSCommonClassBase", "State", (int)ActivityState.New);
            Journal(objectId, typeId, 106, commentsHtml ?? comments);
        }

        public void TrackTime(TrackTimeInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            SqlDb.Execute("CREATE TABLE IF NOT EXISTS SPSActivityClassTimeTracking (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, [Expression-ObjectID] UNIQUEIDENTIFIER COLLATE NOCASE, "
                + "[User] UNIQUEIDENTIFIER COLLATE NOCASE, ActivityType INT, Begin DATETIME, [End] DATETIME, Minutes REAL, Description TEXT, ManuallyChanged INT, CreatedDate DATETIME)", null);
            SqlDb.Execute("INSERT INTO SPSActivityClassTimeTracking (ID, [Expression-ObjectID], [User], ActivityType, Begin, [End], Minutes, Description, ManuallyChanged, CreatedDate) "
                + "VALUES (@id, @obj, @user, @type, @begin, @end, @minutes, @description, @manual, @date)",
                new Dictionary<string, object>
                {
                    { "@id", Guid.NewGuid() }, { "@obj", info.ObjectId }, { "@user", CurrentUser }, { "@type", info.ActivityType }, { "@begin", info.Begin },
                    { "@end", info.End }, { "@minutes", info.Minutes }, { "@description", info.Description }, { "@manual", info.ManuallyChanged ? 1 : 0 },
                    { "@date", DateTime.UtcNow }
                });
        }

        public IEnumerable<ObjectDescriptor> GetAutoClosedTickets(ObjectDescriptor activity)
        {
            if (!SqlDb.TableExists("SPSActivityClassBase") || !SqlDb.Columns("SPSActivityClassBase").Contains("AutoCloseWithTask")) return Enumerable.Empty<ObjectDescriptor>();
            return SqlDb.Query("SELECT a.[Expression-ObjectID] AS ObjectID, c.TypeID FROM SPSActivityClassBase a JOIN SPSCommonClassBase c ON c.[Expression-ObjectID] = a.[Expression-ObjectID] "
                    + "WHERE a.AutoCloseWithTask = @task", new Dictionary<string, object> { { "@task", activity.ObjectID } }).Rows.Cast<DataRow>()
                .Select(r => new ObjectDescriptor((Guid)r["ObjectID"], r["TypeID"] is Guid t ? t : Guid.Empty)).ToList();
        }

        /// <summary>Hands the mail to the platform's mail service (its outbox) and journals it on the activity.</summary>
        public void SendEmail(Guid typeId, Guid objectId, EmailInfo email)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));
            lock (Valnonex.Email.Contracts.ServiceContracts.EmailService.Outbox) Valnonex.Email.Contracts.ServiceContracts.EmailService.Outbox.Add(email);
            Journal(objectId, typeId, 107, email.Subject);
        }

        private static void Update(Guid objectId, string className, string column, object value)
        {
            if (!SqlDb.TableExists(className) || !SqlDb.Columns(className).Contains(column)) return;
            var command = new UpdateQueryCommand(className, column, "@Value AS " + column, "[Expression-ObjectID] = @Id");
            command.AsqlParameters.Add("@Value", value ?? DBNull.Value);
            command.AsqlParameters.Add("@Id", objectId);
            command.Execute();
        }

        private static void Journal(Guid objectId, Guid typeId, int action, string comments) =>
            JournalManager.AddJournalEntry(new JournalEntry(objectId, typeId, action) { Creator = CurrentUser, Comments = comments });
    }
}
