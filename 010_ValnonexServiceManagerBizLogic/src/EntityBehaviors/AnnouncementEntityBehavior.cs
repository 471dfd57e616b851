/*
 * Fills new announcements from the objects selected in a dialog and stamps their creation time.
 * OnCreating reads the action parameters and the "selectedObjects" array from a
 * DialogActionContext. A "fromTicket" flag links the selected activities and, for a single
 * selection, copies their subject and description. A "fromAnnouncement" flag copies content, the
 * visibility window and audience relations from the first selected announcement. Both fills write
 * into the same AnnouncementBase fragment and register their multi-relations through
 * AddInitialMultiRelation. OnAdding later sets CreatedDate in UTC.
 */
using System;
using System.Collections.Generic;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.ServiceManager.BizLogic.Entities;
using talnerex.ServiceManager.Common.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    /// <summary>
    /// Behavior for announcements
    /// </summary>
    public class AnnouncementEntityBehavior : GenericEntityBehavior<AnnouncementRecord>
    {
        /// <summary>
        /// Supplies IDbProvider and IGenericRecordRepositoryProvider only when a fill runs; nothing
        /// is resolved in the constructor.
        /// </summary>
        private readonly IDependencyResolver _resolver;

        /// <summary>
        /// Constructor for behavior
        /// </summary>
        /// <param name="resolver">Resolver for other items</param>
        public AnnouncementEntityBehavior(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        /// <inheritdoc />
        public override void OnCreating(AnnouncementRecord item, BehaviorActionContext context)
        {
            base.OnCreating(item, context);

            // get data from ticket
            if (!(context is DialogActionContext dialogContext))
            {
                return;
            }

            var actionParameter = dialogContext.ParseParameters();
            var selectedTickets = dialogContext.GetParameterArrayValue("selectedObjects");

            // With an empty selection neither fill runs, even when a flag is set.
            if (selectedTickets.Length == 0)
            {
                return;
            }

            // create from ticket
            if (actionParameter.TryGetValue("fromTicket", out var fromCreationTicket) && fromCreationTicket == "true")
            {
                FillFromTicket(item, selectedTickets);
            }

            // create from announcement
            if (actionParameter.TryGetValue("fromAnnouncement", out var fromCreationAnnouncement) &&
                fromCreationAnnouncement == "true")
            {
                FillFromAnnouncement(item, selectedTickets);
            }
        }

        /// <inheritdoc />
        public override void OnAdding(AnnouncementRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);
            dbRecord.AnnouncementBase.CreatedDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Fill item from based on ticket
        /// </summary>
        /// <param name="dbRecord">database record</param>
        /// <param name="selectedObjects">selected ticket objects</param>
        private void FillFromTicket(AnnouncementRecord dbRecord, IReadOnlyCollection<Guid> selectedObjects)
        {
            // A single selected ticket also supplies subject and message; with several selected,
            // only the Activities relations are added.
            var singleSelection = selectedObjects.Count == 1;

            var createfields = "ID AS ID";
            if (singleSelection)
            {
                createfields += ", Subject AS Subject, DescriptionHTML AS Description";
            }

            var dbProvider = _resolver.Get<IDbProvider>();
            // The in-condition restricts the activity query to the selected IDs, so only IDs that
            // match a row get linked.
            var objects = dbProvider.GetData(SVMConst.SPSActivityClassBase, createfields,
                AsqlHelper.BuildInCondition("[Expression-ObjectID] ", selectedObjects));

            for (var i = 0; i < objects.Rows.Count; i++)
            {
                var ticket = objects.Rows[i];
                var ticketId = (Guid)ticket["ID"];

                dbRecord.AnnouncementBase.AddRelation("Activities", ticketId);

                if (!singleSelection)
                {
                    continue;
                }

                dbRecord.AnnouncementBase.Subject = ticket["Subject"].ToString();
                // A 120-character subject becomes its first 97 characters plus "...", exactly 100
                // characters; subjects of 100 or fewer stay unchanged.
                if (dbRecord.AnnouncementBase.Subject.Length > 100)
                {
                    // Subject can be only 100 characters long.
                    dbRecord.AnnouncementBase.Subject =
                        dbRecord.AnnouncementBase.Subject.Substring(0, 97) + "...";
                }

                dbRecord.AnnouncementBase.Message = ticket["Description"].ToString();
            }

            dbRecord.AddInitialMultiRelation(dbRecord.AnnouncementBase, "Activities");
        }

        /// <summary>
        /// Fill item from based on announcement
        /// </summary>
        /// <param name="dbRecord">database record</param>
        /// <param name="selectedObjects">selected ticket objects</param>
        private void FillFromAnnouncement(AnnouncementRecord dbRecord, IReadOnlyList<Guid> selectedObjects)
        {
            // Only the first selected ID is read; any further selections are ignored.
            var id = selectedObjects[0];
            var recordRepositoryProvider = _resolver.Get<IGenericRecordRepositoryProvider>();
            var source = recordRepositoryProvider.GetRepository<AnnouncementRecord>("SVMAnnouncementType")
                .Get(id).AnnouncementBase;

            var target = dbRecord.AnnouncementBase;
            target.Subject = source.Subject;
            target.Message = source.Message;
            target.Visible = source.Visible;

            // DateTime.MinValue counts as an unset date on the source, so in that case the target
            // keeps its own VisibleFrom or VisibleUntil.
            if (source.VisibleFrom != DateTime.MinValue)
            {
                target.VisibleFrom = source.VisibleFrom;
            }

            if (source.VisibleUntil != DateTime.MinValue)
            {
                target.VisibleUntil = source.VisibleUntil;
            }

            target.Restricted = source.Restricted;

            CopyRelations(dbRecord, "OrgUnits", source, target);
            CopyRelations(dbRecord, "Users", source, target);
            CopyRelations(dbRecord, "Roles", source, target);
        }

        /// <summary>
        /// Appends every relation ID of the column from source to target, then registers the column
        /// through AddInitialMultiRelation, as FillFromTicket does for Activities.
        /// </summary>
        private static void CopyRelations(DbRecord record, string column, DbFragment source, DbFragment target)
        {
            foreach (var relation in source.GetRelations(column))
            {
                target.AddRelation(column, relation);
            }

            record.AddInitialMultiRelation(target, column);
        }
    }
}
