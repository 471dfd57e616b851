/*
 * Decides which recipient role and recipient an activity record (a ticket, a change request or
 * another ActivityBaseRecord) should carry after it is created or updated, by comparing the new
 * record with its previous state. Candidate sources are looked up through DbProvider,
 * ActivityCommon, WorkspaceService or GeneralSettings: queue profile, quick call, change template,
 * task template, SLA, category, workspace and type default. Each candidate is tagged with a
 * priority and with whether its source changed in this update, and the highest-priority non-empty
 * candidate is chosen, with changed sources beating unchanged ones. A setting decides whether an
 * existing role survives when a changed source supplies none. Two small helpers report a read-only
 * status and reset a resubmission notification flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using talnerex.ServiceManager.BizLogic.Components;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using talnerex.ServiceManager.Common.Config;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    public class ActivityBehaviourComponent
    {
        /// <summary>
        /// Ranks candidate sources. Selection uses OrderByDescending on this value, so QueueProfile
        /// beats Template, Sla, Category and Default. Because OrderByDescending is stable,
        /// candidates with equal rank keep their list order.
        /// </summary>
        private enum RoleSourcePriority
        {
            Default,
            Category,
            Sla,
            Template,
            QueueProfile
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDbProvider DbProvider { get; }

        /// <summary>
        /// Only KeepOriginalRoleOnEmptyDefaultsFromChangedItem is read, in GetRecipientRole.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ActivityBehaviourSettings Settings { get; }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IWorkspaceService WorkspaceService { get; }

        public ActivityBehaviourComponent(IDbProvider dbProvider, ActivityBehaviourSettings behaviourSettings, IWorkspaceService workspaceService)
        {
            DbProvider = dbProvider;
            Settings = behaviourSettings;
            WorkspaceService = workspaceService;
        }

        /// <summary>
        /// Returns the role the record should have; oldRecord is null for a newly created record,
        /// and typeId only feeds the per-type default role. When nothing relevant changed and a
        /// role is already set, no lookups run and the stored role is returned.
        /// </summary>
        public Guid GetRecipientRole<T>(Guid typeId, T dbRecord, T oldRecord) where T : ActivityBaseRecord
        {
            var dbTicket = dbRecord as TicketRecord;
            var oldTicket = oldRecord as TicketRecord;
            var dbChangeRequest = dbRecord as ChangeRequestRecord;
            var oldChangeRequest = oldRecord as ChangeRequestRecord;

            // Quick call and change template exist only on tickets and change requests. For other
            // record types these stay null and are passed on as Guid.Empty, which the lookups
            // return as Guid.Empty without querying.
            var dbQuickCall = dbTicket?.ActivityIncident?.QuickCall;
            var dbChangeTemplate = dbChangeRequest?.ActivityChange.ChangeTemplate;

            var isNew = oldRecord == null;
            var noRole = dbRecord.ActivityBase.RecipientRole == Guid.Empty;
            // Each flag means the source differs from its previous state. On a new record every
            // flag is false, so no source counts as changed.
            var slaSet = oldRecord != null &&
                         dbRecord.ActivityBase.SLA != oldRecord.ActivityBase.SLA;

            // The comparison is on nullable Guids, so a quick call going from absent to set, or
            // from set to absent, counts as a change.
            var quickCallSet = oldTicket != null &&
                               dbQuickCall != oldTicket.ActivityIncident?.QuickCall;
            var changeTemplateSet = oldChangeRequest != null &&
                                    dbChangeRequest?.ActivityChange?.ChangeTemplate != oldChangeRequest.ActivityChange?.ChangeTemplate;
            var taskTemplateSet = oldRecord != null &&
                                  dbRecord.ActivityBase.TaskTemplate != oldRecord.ActivityBase.TaskTemplate;
            var categorySet = oldRecord != null &&
                              dbRecord.ActivityBase.Category != oldRecord.ActivityBase.Category;

            var newRole = Guid.Empty;
            // A queue profile change alone does not trigger recomputation: it is not among these
            // conditions, and its candidate is never flagged as changed.
            if (isNew || noRole || slaSet || quickCallSet || changeTemplateSet || taskTemplateSet || categorySet)
            {
                // A new record that arrives with a role keeps it; defaults only fill an empty role
                // on creation.
                if (isNew && !noRole)
                {
                    return dbRecord.ActivityBase.RecipientRole;
                }

                //Priorität der Rollenerzeugung: QueueProfile, Template, Sla, Kategorie, Workspace
                //klassenspezifische Priorität: Ticket/WR: QuickCall, Change: ChangeTemplate
                var roles = new List<Tuple<Guid, RoleSourcePriority, bool>>()
                {
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromQueueProfile(dbRecord.ActivityBase.QueueProfile), RoleSourcePriority.QueueProfile, false),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromQuickCall(dbQuickCall ?? Guid.Empty), RoleSourcePriority.Template, quickCallSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromChangeTemplate(dbChangeTemplate ?? Guid.Empty), RoleSourcePriority.Template, changeTemplateSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromTaskTemplate(dbRecord.ActivityBase.TaskTemplate), RoleSourcePriority.Template, taskTemplateSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromSla(dbRecord.ActivityBase.SLA), RoleSourcePriority.Sla, slaSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetDirectRoleFromCategory(dbRecord.ActivityBase.Category), RoleSourcePriority.Category, categorySet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRoleFromCategory(dbRecord.ActivityBase.Category), RoleSourcePriority.Category, false),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetDefaultRoleWorkspace(), RoleSourcePriority.Default, false),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetDefaultRoleForType(typeId), RoleSourcePriority.Default, false)
                };

                // Every candidate above is computed before selection, so each lookup can issue its
                // own query even when a higher source already has a role. Candidates are split
                // into unchanged and changed groups, and each group yields its highest-priority
                // non-empty role. Example: an update changes only the SLA, which gives role A,
                // while the queue profile gives role B. The changed group yields A, and A wins
                // over B even though QueueProfile outranks Sla.
                var changedItemSet = roles.Any(r => r.Item3);
                
                var newRoleCombination = roles.Where(r => r.Item1 != Guid.Empty && r.Item3 == false).OrderByDescending(r => r.Item2).FirstOrDefault()?.Item1;
                var roleFromChangedItem = roles.Where(r => r.Item1 != Guid.Empty && r.Item3 == true).OrderByDescending(r => r.Item2).FirstOrDefault()?.Item1;

                // With the setting on, a record that already had a role keeps it when some source
                // changed but none of the changed sources yields a role. For example, a cleared
                // task template does not let the category or workspace default overwrite the role.
                if (Settings.KeepOriginalRoleOnEmptyDefaultsFromChangedItem && !noRole && changedItemSet && (roleFromChangedItem == null || roleFromChangedItem == Guid.Empty))
                {
                    //bei Rollenfall 2 soll Rolle nur am Template geändert werden, sofern keine Kategorie gesetzt ist, somit Keep funktionsfähig ist
                    newRole = dbRecord.ActivityBase.RecipientRole;
                }
                else
                {
                    // Otherwise a role from a changed source wins. Failing that, the unchanged
                    // combination is used, which with the setting off can replace an existing role
                    // with, say, the workspace default.
                    newRole = roleFromChangedItem.HasValue && roleFromChangedItem.Value != Guid.Empty ? roleFromChangedItem.Value : (newRoleCombination ?? Guid.Empty);
                }
            }

            // An empty result from any path falls back to the stored role, so this method never
            // clears a role.
            return newRole != Guid.Empty ? newRole : dbRecord.ActivityBase.RecipientRole;
        }

        /// <summary>
        /// Uses the same selection scheme as GetRecipientRole, but only over the three template
        /// sources. All three rank as Template, so ties are settled by list order: quick call, then
        /// change template, then task template. There is no setting here: an existing recipient is
        /// kept whenever a template changed but supplies no recipient.
        /// </summary>
        public Guid GetRecipient<T>(T dbRecord, T oldRecord) where T : ActivityBaseRecord
        {
            var dbRecipient = dbRecord.ActivityBase.Recipient;
            var dbTicket = dbRecord as TicketRecord;
            var oldTicket = oldRecord as TicketRecord;
            var dbChangeRequest = dbRecord as ChangeRequestRecord;
            var oldChangeRequest = oldRecord as ChangeRequestRecord;

            var dbQuickCall = dbTicket?.ActivityIncident?.QuickCall;
            var dbTaskTemplate = dbRecord.ActivityBase?.TaskTemplate;
            var dbChangeTemplate = dbChangeRequest?.ActivityChange?.ChangeTemplate;

            var isNew = oldRecord == null;
            var noRecipient = dbRecord.ActivityBase.Recipient == Guid.Empty;

            var quickCallSet = oldTicket != null &&
                               dbQuickCall != oldTicket.ActivityIncident?.QuickCall;
            var changeTemplateSet = oldChangeRequest != null &&
                                    dbChangeRequest?.ActivityChange?.ChangeTemplate != oldChangeRequest.ActivityChange?.ChangeTemplate;
            var taskTemplateSet = oldRecord != null &&
                                  dbRecord.ActivityBase.TaskTemplate != oldRecord.ActivityBase.TaskTemplate;
            // On a new record every flag is false, so the first non-empty template recipient is
            // taken even if the record already names a recipient. SLA and category changes do not
            // affect the recipient.
            if (isNew || quickCallSet || changeTemplateSet || taskTemplateSet)
            {
                var recipients = new List<Tuple<Guid, RoleSourcePriority, bool>>()
                {
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRecipientFromQuickCall(dbQuickCall ?? Guid.Empty), RoleSourcePriority.Template, quickCallSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRecipientFromChangeTemplate(dbChangeTemplate ?? Guid.Empty), RoleSourcePriority.Template, changeTemplateSet),
                    new Tuple<Guid, RoleSourcePriority, bool>(GetRecipientFromTaskTemplate(dbTaskTemplate ?? Guid.Empty), RoleSourcePriority.Template, taskTemplateSet)
                };

                var recipientSet = recipients.Any(r => r.Item3);
                var newRecipientCombination = recipients.Where(r => r.Item1 != Guid.Empty && r.Item3 == false).OrderByDescending(r => r.Item2).FirstOrDefault()?.Item1;
                var recipientFromChangedItem = recipients.Where(r => r.Item1 != Guid.Empty && r.Item3 == true).OrderByDescending(r => r.Item2).FirstOrDefault()?.Item1;

                // dbRecipient already holds the stored recipient, so this branch just leaves the
                // template recipients unused.
                if (!noRecipient && recipientSet && (recipientFromChangedItem == null || recipientFromChangedItem == Guid.Empty))
                {
                    dbRecipient = dbRecord.ActivityBase.Recipient;
                }
                else
                {
                    dbRecipient = recipientFromChangedItem != null && recipientFromChangedItem.Value != Guid.Empty ? recipientFromChangedItem.Value : (newRecipientCombination ?? Guid.Empty);
                }
            }

            // An empty result falls back to the stored recipient, so the recipient is never
            // cleared here.
            return dbRecipient != Guid.Empty ? dbRecipient : dbRecord.ActivityBase.Recipient;
        }

        /// <summary>
        /// Virtual, like the workspace and category lookups, so a subclass can replace the source;
        /// this version reads the per-type role from GeneralSettings.
        /// </summary>
        public virtual Guid GetDefaultRoleForType(Guid typeId)
        {
            return GeneralSettings.GetDefaultRoleForType(typeId);
        }

        public virtual Guid GetDefaultRoleWorkspace()
        {
            // Having no current workspace, or a workspace without a default role, yields
            // Guid.Empty, which the selection skips.
            return WorkspaceService.GetUserCurrentWorkspace()?.DefaultRole ?? Guid.Empty;
        }

        public Guid GetRoleFromQueueProfile(Guid queue)
        {
            // Finds a role class whose queue reference equals the given queue and returns the
            // first ID. With no match, FirstOrDefault gives Guid.Empty, and an empty queue skips
            // the query.
            return queue != Guid.Empty ? DbProvider.GetData("SPSScRoleClassBase",
                "ID",
                $"T(SPSSecurityClassRole).Queue.ID = '{queue}'", 
                r => r.Field<Guid>("ID")).FirstOrDefault() : Guid.Empty;
        }

        public Guid GetRoleFromQuickCall(Guid quickCall)
        {
            // Reads the recipient role of the activity template behind the quick call; a DBNull
            // column or no row both become Guid.Empty. The other template and SLA lookups below
            // use the same empty-input and DBNull handling.
            return quickCall != Guid.Empty ? DbProvider.GetData("SPSQuickCallClassBase",
                "T(SPSActivityTemplateClassBase).RecipientRole as Role", 
                $"ID = '{quickCall}'", 
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        public Guid GetRoleFromSla(Guid sla)
        {
            // Uses the SLA's fulfillment responsible role as the candidate.
            return sla != Guid.Empty ? DbProvider.GetData("SVCServiceLevelAgreementClassBase",
                "FulfillmentResponsibleRole as Role", 
                $"ID = '{sla}'",
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        /// <summary>
        /// Category lookups go through ActivityCommon. GetDirectRoleFromCategory supplies the
        /// candidate that is flagged when the category changes, while GetRoleFromCategory is always
        /// treated as unchanged.
        /// </summary>
        public virtual Guid GetRoleFromCategory(Guid category)
        {
            return ActivityCommon.GetRoleFromCategory(category);
        }

        public virtual Guid GetDirectRoleFromCategory(Guid category)
        {
            return ActivityCommon.GetDirectRoleFromCategory(category);
        }

        public Guid GetRoleFromTaskTemplate(Guid taskTemplate)
        {
            return taskTemplate != Guid.Empty ? DbProvider.GetData("SPSActivityTemplateClassBase",
                "T(SPSActivityTemplateClassBase).RecipientRole as Role", 
                $"ID = '{taskTemplate}'", 
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        /// <summary>
        /// Runs the same query as GetRoleFromTaskTemplate but reads the template's Recipient
        /// instead of its RecipientRole.
        /// </summary>
        protected virtual Guid GetRecipientFromTaskTemplate(Guid taskTemplate)
        {
            return taskTemplate != Guid.Empty ? DbProvider.GetData("SPSActivityTemplateClassBase",
                "T(SPSActivityTemplateClassBase).Recipient as Recipient",
                $"ID = '{taskTemplate}'",
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        public Guid GetRoleFromChangeTemplate(Guid changeTemplate)
        {
            return changeTemplate != Guid.Empty ? DbProvider.GetData("SVMChangeTemplateClassBase",
                "T(SPSActivityTemplateClassBase).RecipientRole as Role", 
                $"ID = '{changeTemplate}'", 
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        protected virtual Guid GetRecipientFromQuickCall(Guid quickCallId)
        {
            // Quick-call counterpart of GetRoleFromQuickCall, returning the template's recipient
            // rather than its role.
            return quickCallId != Guid.Empty ? DbProvider.GetData("SPSQuickCallClassBase",
                "T(SPSActivityTemplateClassBase).Recipient as Recipient",
                $"ID = '{quickCallId}'",
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        protected virtual Guid GetRecipientFromChangeTemplate(Guid changeTemplate)
        {
            return changeTemplate != Guid.Empty ? DbProvider.GetData("SVMChangeTemplateClassBase",
                "T(SPSActivityTemplateClassBase).Recipient AS Recipient",
                $"ID = '{changeTemplate}'",
                r => r[0] == DBNull.Value ? Guid.Empty : (Guid)r[0]).FirstOrDefault() : Guid.Empty;
        }

        public bool AcitivityIsReadOnly<T>(T dbRecord) where T : ActivityBaseRecord
        {
            // True only for five fixed status codes; every other status value counts as editable.
            return dbRecord.CommonBase.Status == 203 || dbRecord.CommonBase.Status == 220 || dbRecord.CommonBase.Status == 204 || dbRecord.CommonBase.Status == 10014 || dbRecord.CommonBase.Status == 10013;
        }

        /// <summary>
        /// Returns the stored notification flag unless the update moved a ProcessUntilDate that was
        /// already set, in which case the flag becomes false. A new record, or a date set for the
        /// first time (old value DateTime.MinValue), keeps the flag as it is.
        /// </summary>
        public bool GetResubmissionDateNotified(ActivityBaseRecord dbRecord, ActivityBaseRecord oldRecord)
        {
            var resubmissionDateNotified = dbRecord.ActivityBase.ResubmissionDateNotified;
            if (oldRecord != null && 
                !oldRecord.ActivityBase.ProcessUntilDate.Equals(DateTime.MinValue) &&
                !oldRecord.ActivityBase.ProcessUntilDate.Equals(dbRecord.ActivityBase.ProcessUntilDate))
            {
                resubmissionDateNotified = false;
            }

            return resubmissionDateNotified;
        }
    }
}
