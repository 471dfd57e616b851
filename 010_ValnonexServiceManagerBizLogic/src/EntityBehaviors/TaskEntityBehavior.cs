/*
 * Applies task-specific rules when task records are created, added and saved. On creation it sets
 * priority 2 and prefills from the ticket, and for planned tasks it sets status 205, team type and
 * configuration items; OnAdding keeps 205 but forces any other status to 200. On save it
 * recomputes recipient, resubmission and escalation data and restarts or clears OLA timing, and
 * for dialog saves it keeps the cost center, location and OU values the client posted.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using System;
    using System.Data;
    using System.Linq;
    using talnerex.SPS.DatabaseFileStorage;
    using Valnonex.BizLogic.Common.UserProfile;
    using Valnonex.Common;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Persistence.Contracts;
    using Valnonex.Pandora.Contracts.Dialog;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Valnonex.Integration.Aurora.General;
    using Newtonsoft.Json.Linq;
    using talnerex.SPS.DataLayer;

    public class TaskEntityBehavior : ActivityBaseEntityBehavior<TaskRecord>
    {
        /// <summary>
        /// These statuses survive OnAdding; 205 is the one FillPlannedTask sets.
        /// </summary>
        private int[] allowedAddingStates = new[] { 205 };

        public TaskEntityBehavior(IDependencyResolver resolver)
            : base(resolver)
        {
        }

        public override void OnCreating(TaskRecord dbRecord, BehaviorActionContext context)
        {
            base.OnCreating(dbRecord, context);

            dbRecord.ActivityBase.Priority = 2;

            // Try to fill the task with a the ticket's data
            FillFromTicket(dbRecord, context, new FillInfo { Attachments = true, ChildActivities = true, Subject = true, Description = true, Initiator = true, ConfigurationItems = true });
            // Runs after FillFromTicket, so its status and task type settings are applied last.
            FillPlannedTask(dbRecord, context, new FillInfo { ConfigurationItems = true });
        }

        public override void OnAdding(TaskRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            // if overriden is not set or set to another value (by plugins)
            if (dbRecord.CommonBase.Status <= 0 || !this.allowedAddingStates.Contains(dbRecord.CommonBase.Status))
            {
                // Any status not in allowedAddingStates, including 0 or negative values, falls
                // back to 200.
                dbRecord.CommonBase.Status = 200;
            }
        }

        public override void OnAdded(TaskRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);

            if (context is DialogActionContext dialogContext)
            {
                CreateAddedJournalEntry(dbRecord, dialogContext);
            }
        }

        public override void OnSaving(TaskRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // Read-only activities are left entirely unchanged by this behavior.
            if (ActivityBehaviour.AcitivityIsReadOnly(dbRecord)) return;

            var useCostCenter = default(Guid?);
            var useLocation = default(Guid?);
            var useOU = default(Guid?);
            var jsonSettingHelper = context as DialogActionContext;
            // Only dialog saves carry RawData; the posted JSON decides which fields are pinned and
            // whether OLA timing is cleared.
            if (jsonSettingHelper != null)
            {
                JObject newTicket = Newtonsoft.Json.Linq.JObject.Parse(jsonSettingHelper.RawData);
                JToken fragmentHelper = newTicket["SPSCommonClassBase"];

                if (fragmentHelper != null)
                {
                    JToken costCenter = fragmentHelper["CostCenter"];
                    JToken location = fragmentHelper["Location"];
                    JToken ou = fragmentHelper["OU"];
                    // A string token means the client sent the field. Its current value is
                    // captured here and written back at the end of the method, after the
                    // recipient, ownership and OLA steps that may change it, so the posted value
                    // wins.
                    if (costCenter != null && costCenter.Type == JTokenType.String) { useCostCenter = dbRecord.CommonBase.CostCenter; };
                    if (location != null && location.Type == JTokenType.String) { useLocation = dbRecord.CommonBase.Location; };
                    if (ou != null && ou.Type == JTokenType.String) { useOU = dbRecord.CommonBase.OU; };

                }

                JToken parentHelper = newTicket["SPSActivityClassBase"];
                JToken olaHelper = parentHelper?["OLA"];
                // Without a string OLA in the posted activity fragment, the start date, paused
                // minutes and escalation points are cleared, but the OLA reference itself is kept.
                if (olaHelper == null || olaHelper.Type != JTokenType.String)
                {
                    dbRecord.ActivityBase.OlaStartDate = null;
                    dbRecord.ActivityBase.OlaPausedMinutes = 0;
                    dbRecord.ActivityBase.OlaReactionPoint = null;
                    dbRecord.ActivityBase.OlaSolutionPoint = null;
                }
            }

            var sps = (SPSObject)dbRecord.Adapter.Source;
            var oldTicket = context.OldValue as TaskRecord;
            dbRecord.ActivityBase.RecipientRole = ActivityBehaviour.GetRecipientRole(sps.TypeID, dbRecord, oldTicket);
            dbRecord.ActivityBase.Recipient = ActivityBehaviour.GetRecipient(dbRecord, oldTicket);
            dbRecord.ActivityBase.ResubmissionDateNotified = ActivityBehaviour.GetResubmissionDateNotified(dbRecord, oldTicket);

            var oldOla = oldTicket?.ActivityBase.OLA ?? Guid.Empty;
            // A new or changed OLA restarts its clock; for a new record oldOla is Guid.Empty, so
            // any OLA that is set starts counting now.
            if (dbRecord.ActivityBase.OLA != Guid.Empty && oldOla != dbRecord.ActivityBase.OLA)
            {
                dbRecord.ActivityBase.OlaStartDate = DateTime.UtcNow;
                dbRecord.ActivityBase.OlaPausedMinutes = 0;
            }

            SetEscalationPoints(dbRecord, context.OldValue as TaskRecord);
            SetOwnership(dbRecord, oldTicket);

            // A change of recipient role drops the OLA and all its timing, even if it was just set
            // or restarted above.
            if (oldTicket != null && dbRecord.ActivityBase.RecipientRole != oldTicket.ActivityBase.RecipientRole)
            {
                dbRecord.ActivityBase.OLA = null;
                dbRecord.ActivityBase.OlaStartDate = null;
                dbRecord.ActivityBase.OlaPausedMinutes = 0;
                dbRecord.ActivityBase.OlaReactionPoint = null;
                dbRecord.ActivityBase.OlaSolutionPoint = null;
            }

            var activityCommon = dbRecord.CommonBase;
            if (useCostCenter.HasValue)
                activityCommon.CostCenter = useCostCenter.Value;
            if (useLocation.HasValue)
                activityCommon.Location = useLocation.Value;
            if (useOU.HasValue)
                activityCommon.OU = useOU.Value;
        }

        protected void FillPlannedTask(
            ActivityBaseRecord dbRecord,
            BehaviorActionContext context,
            FillInfo fillInfo)
        {
            // Only dialog actions flagged isPlanned=true with at least one selected object are
            // treated as planned; otherwise the record stays as filled so far.
            var dialogActionContext = context as DialogActionContext;
            if (dialogActionContext == null) return;
            var parsedParameters = dialogActionContext.ParseParameters();
            string temp;
            if (!parsedParameters.TryGetValue("isPlanned", out temp) || temp != "true")
            {
                return;
            }

            var configurationItemsInternalNames = dialogActionContext.GetParameterArrayValue("selectedObjects").ToList();
            if (!configurationItemsInternalNames.Any())
            {
                return;
            }

            // Set status
            dbRecord.CommonBase.Status = 205;
            // Status 205 is in allowedAddingStates, so the planned status survives the default of
            // 200 in OnAdding.
            dbRecord.ActivityBase.TaskType = (int)TaskType.Team;

            if (fillInfo.ConfigurationItems)
            {
                // Selected objects are given by their ObjectID expression, and the query maps them
                // to the ID Guids that the relation stores; names that match no row add nothing.
                var dataTable = DbProvider.GetData(
                    "SPSCommonClassBase",
                    "ID AS ID",
                    AsqlHelper.BuildInCondition("[Expression-ObjectID]", configurationItemsInternalNames));

                foreach (var ciId in dataTable.Rows.Cast<DataRow>().Select(row => row["ID"]))
                {
                    // Add configuration item
                    dbRecord.ActivityBase.AddRelation("ConfigurationItems", (Guid)ciId);
                }
                // Called once after all ConfigurationItems relations above have been added.
                dbRecord.AddInitialMultiRelation(dbRecord.ActivityBase, "ConfigurationItems");
            }
        }
    }
}
