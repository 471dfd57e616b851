/*
 * Supplies create, add and save logic for problem tickets on top of the activity base behavior.
 * Creating sets the default problem category and copies chosen data from selected tickets, and
 * adding clears the description, links those tickets as both child and parent activities and sets
 * status 200. A dialog-driven add also writes an added journal entry. Saving recomputes priority,
 * escalation points, recipient role and ownership, while keeping cost center, location and OU
 * values the dialog posted.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
				
				{
	using System;
	using System.Data;
	using System.Linq;
	using Valnonex.Persistence;
	using Valnonex.Persistence.Contracts;
	using Valnonex.Hosting.Contracts;
	using Valnonex.Pandora.Contracts.Dialog;
	using Valnonex.ServiceManager.BizLogic.Entities;
using Newtonsoft.Json.Linq;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Utility.GlobalConfiguration;

    public class ProblemEntityBehavior : ActivityBaseEntityBehavior<ProblemRecord>
        {
        public ProblemEntityBehavior(IDependencyResolver resolver)
            : base(resolver)
            {
            }

        public override void OnCreating(ProblemRecord dbRecord, BehaviorActionContext context)
            {
            base.OnCreating(dbRecord, context);
            dbRecord.ActivityBase.Category = GlobalConfigurationProvider.Instance
                .ServiceDeskConfiguration.DefaultCategoryProblems;

            // The flags choose which parts of the selected tickets are copied into the new
            // problem.
            this.FillFromTicket(
                dbRecord,
                context,
                new FillInfo
                    {
                    Attachments = true,
                    ChildActivities = true,
                    ParentActivities = true,
                    Assets = true,
                    AttachedUsers = true,
                    Services = true,
                    Subject = true,
                    Description = true,
                    Initiator = true,
                    Urgency = true,
                    Impact = true
                    });
            }

        public override void OnAdded(ProblemRecord dbRecord, BehaviorActionContext context)
            {
            base.OnAdded(dbRecord, context);

            // Only dialog-driven adds get the added journal entry.
            if (context is DialogActionContext dialogContext)
                {
                this.CreateAddedJournalEntry(dbRecord, dialogContext);
                }
            }

        public override void OnAdding(ProblemRecord dbRecord, BehaviorActionContext context)
            {
            // Description is cleared before base.OnAdding runs.
            dbRecord.ActivityBase.Adapter.SetValue<string>("Description", null);
            base.OnAdding(dbRecord, context);
            this.FillRequiredRelatedTickets(dbRecord, context);
            // Assigned after the base and relation steps, so status 200 replaces any value set
            // earlier in adding.
            dbRecord.CommonBase.Status = 200;
            }

        /// <summary>
        /// Links each selected ID that exists as an activity as both child and parent of the new
        /// problem; a null or empty selection does nothing.
        /// </summary>
        private void FillRequiredRelatedTickets(ActivityBaseRecord dbRecord, BehaviorActionContext context)
        {
            var selectedObjects = this.GetTicketList(context);
            if (selectedObjects == null || selectedObjects.Count <= 0)
                {
                return;
                }

            var dbProvider = this.Resolver.Get<IDbProvider>();
            var activitybases = dbProvider.GetData("SPSActivityClassBase", "ID AS ID", Valnonex.Common.AsqlHelper.BuildInCondition("[Expression-ObjectID]", selectedObjects));
            foreach (var actId in activitybases.Rows.Cast<DataRow>().Select(row => row["ID"]))
            {
                dbRecord.ActivityBase.AddRelation("ChildActivities", (Guid)actId);
                dbRecord.ActivityBase.AddRelation("ParentActivities", (Guid)actId);
            }
        }

        public override void OnSaving(ProblemRecord dbRecord, BehaviorActionContext context)
            {
            base.OnSaving(dbRecord, context);

            // Read-only activities keep what the base save did and skip the recalculations and
            // restore below.
            if (ActivityBehaviour.AcitivityIsReadOnly(dbRecord))
            {
                return;
                }

            // Values are captured only when the raw JSON posts them as string tokens, and written
            // back after SetOwnership so the user's values survive the recalculations; e.g.
            // "Location":"g" keeps the record's Location, while "Location":null or a missing
            // property does not.
            Guid? costCenter = null, location = null, ou = null;
            if (context is DialogActionContext dialogContext)
                {
                // JObject.Parse throws if RawData is not a JSON object.
                var jObject = JObject.Parse(dialogContext.RawData);
                var spsCommonClassBase = jObject["SPSCommonClassBase"];
                if (spsCommonClassBase != null)
                    {
                    var costCenterToken = spsCommonClassBase["CostCenter"];
                    var locationToken = spsCommonClassBase["Location"];
                    var ouToken = spsCommonClassBase["OU"];

                    if (costCenterToken != null && costCenterToken.Type == JTokenType.String)
                        {
                        costCenter = dbRecord.CommonBase.CostCenter;
                        }

                    if (locationToken != null && locationToken.Type == JTokenType.String)
                        {
                        location = dbRecord.CommonBase.Location;
                        }

                    if (ouToken != null && ouToken.Type == JTokenType.String)
                        {
                        ou = dbRecord.CommonBase.OU;
                        }
                    }
                }

            var oldDbRecord = context.OldValue as ProblemRecord;
            // Priority is set first, then escalation points, the recipient role from the record's
            // TypeID, and ownership, each given the old record, which is null when OldValue is not
            // a ProblemRecord.
            SetPriority(dbRecord);
            SetEscalationPoints(dbRecord, oldDbRecord);
            dbRecord.ActivityBase.RecipientRole = ActivityBehaviour.GetRecipientRole(
                dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID"),
                dbRecord,
                oldDbRecord);

            this.SetOwnership(dbRecord, oldDbRecord);
            var commonBaseFragment = dbRecord.CommonBase;
            if (costCenter.HasValue)
                {
                commonBaseFragment.CostCenter = costCenter.Value;
                }

            if (location.HasValue)
                {
                commonBaseFragment.Location = location.Value;
                }

            if (ou.HasValue)
                {
                commonBaseFragment.OU = ou.Value;
                }
            }
        }
    }
