/*
 * Applies change-request rules at each stage of a change record's lifecycle. When a record is
 * created, it takes defaults from the service desk configuration and the originating ticket, and
 * it can also take them from a chosen change template and from objects selected in the dialog.
 * Before each save it fills in the change template, SLA and attachment links. It then recomputes
 * priority, escalation, recipient and ownership, and afterwards puts back any cost center,
 * location and OU values the dialog sent. After the record is added or modified, it writes journal
 * entries and notifies the change service.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;

    using Valnonex.Common;
    using Valnonex.Common.Html;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Persistence.Contracts;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Contracts.Dialog;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Valnonex.ServiceManager.BizLogic.Utility;
    using Valnonex.ServiceManager.Contracts.DataContracts;
    using Valnonex.Contracts.ServiceManagement;
    using Valnonex.Contracts.ServiceManagement.DataContracts;

    using talnerex.SPS;
    using talnerex.SPS.Contracts;
    using talnerex.SPS.Contracts.ServiceManager.DataContracts;
    using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DatabaseFileStorage;
    using talnerex.SPS.Utility.GlobalConfiguration;
    using talnerex.ServiceManager.BizLogic.Components;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class ChangeRequestEntityBehavior : ActivityBaseEntityBehavior<ChangeRequestRecord>
    {
        /// <summary>
        /// Holds the same GUID that EndUserCreateDialogId returns, so IsRequestChangeDialog matches
        /// exactly when the action comes from the end-user creation dialog.
        /// </summary>
        private readonly Guid _requestChangeDialog = new Guid("fe93fa24-f032-c0cf-7a92-08d38af1df89");

        public ChangeRequestEntityBehavior(IDependencyResolver resolver) : base(resolver)
        {
        }

        /// <summary>
        /// A new Guid is built on every read, so the value can't be changed between calls.
        /// </summary>
        protected override Guid? EndUserCreateDialogId
        {
            get
            {
                return new Guid("fe93fa24-f032-c0cf-7a92-08d38af1df89");
            }
        }

        /// <summary>
        /// OnSaving puts one of these two values into each attachment link's Action parameter,
        /// depending on the record status.
        /// </summary>
        private const string _actionCreate = "Create";
        private const string _actionModify = "Modify";

        /// <summary>
        /// Each name is both the bind attribute used to look up stored files and the name of an
        /// ActivityChange property that receives the HTML link, so a name here must match both.
        /// </summary>
        private static readonly string[] _attributesAttachmentBelongTo = new[]
                                                        {
                                                            "AttachmentCostEstimation",
                                                            "AttachmentRequiredRessources",
                                                            "AttachmentTimeline",
                                                        };

        public override void OnCreating(ChangeRequestRecord dbRecord, BehaviorActionContext context)
        {
            base.OnCreating(dbRecord, context);
            // The default change category is set first, so both FillFromTicket and a change
            // template can still replace it.
            dbRecord.ActivityBase.Category = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultCategoryChanges;

            // ChildActivities and ConfigurationItems stay false, so those are not requested from
            // the source ticket.
            FillFromTicket(dbRecord, context, new FillInfo
            {
                Attachments = true,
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

            var dialogContext = context as DialogActionContext;

            if (dialogContext != null)
            {
                // In the end-user request dialog, the initiator is always the current user, and
                // this runs after FillFromTicket, so it wins over any initiator copied from a
                // ticket.
                if (this.IsRequestChangeDialog(dialogContext))
                {
                    dbRecord.ActivityBase.Initiator = UserProfile.UserId;
                }

                Dictionary<string, string> actionParameters = dialogContext.ParseParameters();

                // The template is applied only when fromChangeTemplate is exactly "true" and
                // selectedObjects is present. Because template values are written after
                // FillFromTicket, they take precedence over ticket values wherever the template
                // has data.
                if (actionParameters.ContainsKey("fromChangeTemplate") && actionParameters["fromChangeTemplate"] == "true" &&
                    actionParameters.ContainsKey("selectedObjects"))
                {
                    // Only the first comma-separated entry is used, so for "a,b" only "a" is read
                    // as the template id. If that entry is not a GUID, nothing is filled.
                    this.FillFromChangeTemplate(dbRecord, actionParameters["selectedObjects"].Split(',')[0]);
                }

                // This runs in every dialog context, including the template case, so the selected
                // objects are also linked as related records.
                this.AddSelectedObjectsToRelated(dbRecord, dialogContext);
            }
        }

        protected void AddSelectedObjectsToRelated(ChangeRequestRecord dbRecord, DialogActionContext dialogContext)
        {
            // Returns nothing to add when the context is null or the parameter is missing or
            // empty.
            Guid[] ids = dialogContext?.GetParameterArrayValue("selectedObjects");

            if (ids != null && ids.Length > 0)
            {
                // The type is taken from the first id only and used for the whole array, so all
                // selected ids are assumed to share one type.
                Guid typeId = DataHelper.GetTypeId(ids[0]);
                Related.AddSelectedObjects(dbRecord, typeId, ids);
            }
        }

        /// <summary>
        /// Copies one change template's fields onto the new record. An unparseable id, or an id
        /// that matches no row, leaves the record unchanged.
        /// </summary>
        protected void FillFromChangeTemplate(ChangeRequestRecord dbRecord, string templateId)
        {
            Guid templateGuid;

            if (!Guid.TryParse(templateId, out templateGuid))
            {
                return;
            }

            // The query joins template columns under aliases, for example
            // "T(SPSActivityTemplateClassBase).Summary as Summary", so the row fields below are
            // read by those alias names. ActivityId is read as the template's activity-template
            // id.
            var data = DbProvider.GetData("SVMChangeTemplateClassBase",
                "ID, T(SPSActivityTemplateClassBase).Description as Description, " +
                "T(SPSActivityTemplateClassBase).Summary as Summary, " +
                "T(SPSActivityTemplateClassBase).Category as Category, " +
                "Impact, Urgency, " +
                "T(SPSActivityTemplateClassBase).RecipientRole as RecipientRole, T(SPSActivityTemplateClassBase).ErrorType as ErrorType, T(SPSActivityTemplateClassBase).SLA as SLA, " +
                "T(SPSActivityTemplateClassBase).Recipient as Recipient, T(SPSActivityTemplateClassBase).NotifyResponsible as NotifyResponsible, T(SPSActivityTemplateClassBase).Creator as Creator, " +
                "CostEstimationHTML, CounteractionsHTML, KnownRisksHTML, RequiredRessourcesHTML, RollbackStrategyHTML, TimelineHTML, TypeOfChange, ChangeClassification, " +
                "T(SPSActivityTemplateClassBase).ID AS ActivityId", "[Expression-ObjectID] = '" + templateGuid + "'").Rows;

            if (data.Count > 0)
            {
                var row = data[0];
                // The text and HTML fields are written even when the column is null, so a template
                // with an empty rollback strategy clears any value that came from the ticket.
                dbRecord.ActivityChange.ChangeTemplate = row.Field<Guid>("ID");
                dbRecord.ActivityBase.Subject = row.Field<string>("Summary");
                dbRecord.ActivityBase.Description = row.Field<string>("Description");
                dbRecord.ActivityChange.CostEstimation = row.Field<string>("CostEstimationHTML");
                dbRecord.ActivityChange.Counteractions = row.Field<string>("CounteractionsHTML");
                dbRecord.ActivityChange.KnownRisks = row.Field<string>("KnownRisksHTML");
                dbRecord.ActivityChange.RequiredResources = row.Field<string>("RequiredRessourcesHTML");
                dbRecord.ActivityChange.RollbackStrategy = row.Field<string>("RollbackStrategyHTML");
                dbRecord.ActivityChange.Timeline = row.Field<string>("TimelineHTML");

                Guid? category = row.Field<Guid?>("Category");
                Guid? recipientRole = row.Field<Guid?>("RecipientRole");
                Guid? recipient = row.Field<Guid?>("Recipient");
                Guid? creator = row.Field<Guid?>("Creator");
                Guid? taskTemplate = row.Field<Guid?>("ActivityId");
                Guid? sla = row.Field<Guid?>("SLA");
                int? impact = row.Field<int?>("Impact");
                int? urgency = row.Field<int?>("Urgency");
                int? errorType = row.Field<int?>("ErrorType");
                int? changeType = row.Field<int?>("TypeOfChange");
                int? changeClassification = row.Field<int?>("ChangeClassification");
                int? notifyResponsible = row.Field<int?>("NotifyResponsible");

                // The id and number fields are copied only when the template supplies a value, so
                // a null column keeps the earlier default or ticket value.
                if (category != null)
                    dbRecord.ActivityBase.Category = category.Value;
                if (recipientRole != null)
                    dbRecord.ActivityBase.RecipientRole = recipientRole.Value;
                if (recipient != null)
                    dbRecord.ActivityBase.Recipient = recipient.Value;
                if (creator != null)
                    dbRecord.ActivityBase.Creator = creator.Value;
                if (taskTemplate != null)
                    dbRecord.ActivityBase.TaskTemplate = taskTemplate.Value;
                if (sla != null)
                    dbRecord.ActivityBase.SLA = sla.Value;
                if (impact.HasValue)
                    dbRecord.ActivityBase.Impact = impact.Value;
                if (urgency.HasValue)
                    dbRecord.ActivityBase.Urgency = urgency.Value;
                if (changeType != null)
                    dbRecord.ActivityChange.ChangeType = changeType.Value;
                if (changeClassification != null)
                    dbRecord.ActivityChange.ChangeClassification = changeClassification.Value;
                if (errorType.HasValue)
                    dbRecord.ActivityBase.ErrorType = errorType.Value;
                // The stored value is an integer flag: only 1 becomes true, and any other value
                // becomes false.
                if (notifyResponsible.HasValue)
                    dbRecord.ActivityBase.NotifyResponsible = notifyResponsible.Value == 1;

            }
        }

        public override void OnAdding(ChangeRequestRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            // Restores the default change category if nothing set one before the record is added.
            if (dbRecord.ActivityBase.Category == Guid.Empty)
            {
                dbRecord.ActivityBase.Category = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultCategoryChanges;
            }

            // OnSaving treats this status as a new record and labels attachment links "Create".
            // Any other status gives "Modify".
            dbRecord.CommonBase.Status = 10001;
        }

        public override void OnSaving(ChangeRequestRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // Read-only activities skip all the defaults and recomputations below.
            if (ActivityBehaviour.AcitivityIsReadOnly(dbRecord))
            {
                return;
            }

            // These hold the values the dialog supplied, captured after earlier steps have copied
            // the input into the record, so they can be written back once the later calls have
            // run.
            Guid? costCenterBeforeChanges = null;
            Guid? locationBeforeChanges = null;
            Guid? ouBeforeChanges = null;

            // NUDs should only be updated if we do that from a dialog
            // Otherwise apply defaults
            DialogActionContext dialogContext = context as DialogActionContext;

            // A field is captured only when its JSON token is a string. A missing or null token
            // leaves it uncaptured, so it is not restored.
            if (dialogContext != null)
            {
                var dialog = JObject.Parse(dialogContext.RawData);
                var commonBaseInput = dialog["SPSCommonClassBase"];

                if (commonBaseInput != null)
                {
                    JToken costCenter = commonBaseInput["CostCenter"];
                    JToken location = commonBaseInput["Location"];
                    JToken oU = commonBaseInput["OU"];

                    if (costCenter != null && costCenter.Type == JTokenType.String)
                    {
                        costCenterBeforeChanges = dbRecord.CommonBase.CostCenter;
                    }

                    if (location != null && location.Type == JTokenType.String)
                    {
                        locationBeforeChanges = dbRecord.CommonBase.Location;
                    }

                    if (oU != null && oU.Type == JTokenType.String)
                    {
                        ouBeforeChanges = dbRecord.CommonBase.OU;
                    }
                }
            }

            if (dbRecord.ActivityChange != null)
            {
                // The template is filled only when none has been chosen yet, so an existing or
                // template-derived value is kept.
                if (dbRecord.ActivityChange.ChangeTemplate == Guid.Empty)
                {
                    var dialogContext2 = context as DialogActionContext;

                    // Ordinary dialogs prefer the current workspace's default template when
                    // workspaces are enabled and that default is set. Report dialogs and
                    // non-dialog saves always use the global default.
                    if (dialogContext2 != null && !IsReportDialog(dialogContext2))
                    {
                        WorkspaceInfo workspace = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.EnableWorkspaces ? WorkspaceService.GetUserCurrentWorkspace() : null;
                        dbRecord.ActivityChange.ChangeTemplate = workspace != null && workspace.DefaultChangeTemplate != Guid.Empty
                            ? workspace.DefaultChangeTemplate : GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultChangeTemplate;
                    }
                    else
                    {
                        dbRecord.ActivityChange.ChangeTemplate = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultChangeTemplate;
                    }
                }

                // An SLA is chosen only when none is set. Priority comes from impact and urgency,
                // and the creation date falls back to now when it is still DateTime.MinValue,
                // which is the case for a record being added.
                if (dbRecord.ActivityBase.SLA == Guid.Empty)
                {
                    var ticketInfo = new TicketInfo()
                    {
                        TicketType = TicketType.ChangeRequest,
                        Category = dbRecord.ActivityBase.Category,
                        Priority = ActivityCommon.GetPriorityFromImpactAndUrgency(dbRecord.ActivityBase.Impact, dbRecord.ActivityBase.Urgency),
                        CreatedDate = dbRecord.ActivityBase.CreatedDate != DateTime.MinValue ? dbRecord.ActivityBase.CreatedDate : DateTime.Now
                    };

                    // Of the SLAs that fit the ticket, the tightest one is stored.
                    var tightestSla = ServiceLevelAgreement.GetSuitableSLAsForTicket(ticketInfo);
                    dbRecord.ActivityBase.SLA = tightestSla.TightestItem;
                }

                // Status 10001 is the value OnAdding assigns, so links built during the first save
                // carry Action=Create.
                var action = dbRecord.CommonBase.Status == 10001 ? _actionCreate : _actionModify;

                foreach (var attributeName in _attributesAttachmentBelongTo)
                {
                    var urlName = string.Empty;
                    var property = dbRecord.ActivityChange.GetType().GetProperty(attributeName);

                    // The lookup runs for every attribute, even one with no matching property.
                    FileStorageInfo[] files = GetFiles(dbRecord.Id, DataHelper.ChangeTypeId, attributeName);

                    // Only the first stored file gets a link. If no files are found, urlName stays
                    // empty, which clears the property.
                    if (files?.Length > 0)
                    {
                        FileStorageInfo firstFile = files[0];
                        urlName = GetAccessUrl(firstFile.Name, string.Empty, firstFile.Id, action);
                    }

                    if (property == null)
                    {
                        continue;
                    }

                    property.SetValue(dbRecord.ActivityChange, urlName, null);
                }
            }

            // Priority, escalation, recipient role, recipient, resubmission notice and ownership
            // are recomputed in this order against the old record, and any of these steps may
            // change the common fields restored below.
            SetPriority(dbRecord);

            var oldValue = context.OldValue as ChangeRequestRecord;

            SetEscalationPoints(dbRecord, oldValue);

            // This cast assumes the record's adapter source is an SPSDataRelationBase. Its TypeID
            // is needed to resolve the recipient role.
            var adapter = (SPSDataRelationBase)dbRecord.Adapter.Source;

            dbRecord.ActivityBase.RecipientRole = ActivityBehaviour.GetRecipientRole(adapter.TypeID, dbRecord, oldValue);
            dbRecord.ActivityBase.Recipient = ActivityBehaviour.GetRecipient(dbRecord, oldValue);
            dbRecord.ActivityBase.ResubmissionDateNotified = ActivityBehaviour.GetResubmissionDateNotified(dbRecord, oldValue);

            SetOwnership(dbRecord, oldValue);

            #region this block restores the values for cost center, location and OU given in the dialog

            // Writing the captured values back last means that dialog-supplied cost center,
            // location and OU survive whatever the preceding calls assigned.
            var commonBase = dbRecord.CommonBase;

            if (costCenterBeforeChanges.HasValue)
            {
                commonBase.CostCenter = costCenterBeforeChanges.Value;
            }

            if (locationBeforeChanges.HasValue)
            {
                commonBase.Location = locationBeforeChanges.Value;
            }

            if (ouBeforeChanges.HasValue)
            {
                commonBase.OU = ouBeforeChanges.Value;
            }

            #endregion
        }

        public override void OnAdded(ChangeRequestRecord dbRecord, BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;

            if (dialogContext != null)
            {
                // The created-entry journal is written for every dialog. Report dialogs also
                // journal the files added with the report.
                this.CreateAddedJournalEntry(dbRecord, dialogContext);

                if (IsReportDialog(dialogContext))
                {
                    CreateAddedFilesJournalEntry(dbRecord, dialogContext);
                }
            }

            // The change service is notified of the new record even when it was added outside a
            // dialog.
            var changeService = Resolver.Get<IChangeService>();
            changeService.NotifyChangeRequestCreated(dbRecord.Id, dbRecord.ActivityChange.ChangeTemplate);

            // The base handling runs after the journal entries and notification.
            base.OnAdded(dbRecord, context);
        }

        public override void OnModified(ChangeRequestRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            var oldChangeRecord = context.OldValue as ChangeRequestRecord;

            // A journal entry is written only when there is an old record and the template
            // actually changed. A missing old value skips both checks.
            if (oldChangeRecord != null && dbRecord.ActivityChange.ChangeTemplate != oldChangeRecord.ActivityChange.ChangeTemplate)
            {
                this.AddJournalEntryIfChanged(
                    dbRecord.Id,
                    (int)JournalEntryType.ChangeTemplateChanged,
                    "SVMChangeTemplateClassBase",
                    oldChangeRecord.ActivityChange.ChangeTemplate,
                    dbRecord.ActivityChange.ChangeTemplate);
            }

            // The change type is journaled through a pickup list, so its old and new integer
            // values are recorded by name.
            if (oldChangeRecord != null && dbRecord.ActivityChange.ChangeType != oldChangeRecord.ActivityChange.ChangeType)
            {
                this.AddJournalEntryPickupIfChanged(
                    dbRecord.Id,
                    (int)JournalEntryType.TypeOfChangeChanged,
                    "SVMChangesPickupChangeType",
                    oldChangeRecord.ActivityChange.ChangeType,
                    dbRecord.ActivityChange.ChangeType);
            }
        }

        /// <summary>
        /// Lists the stored files bound to one object and attribute, keeping only each file's id
        /// and name.
        /// </summary>
        private static FileStorageInfo[] GetFiles(Guid objectId, Guid typeId, string bindAttribute)
        {
            var storageService = new StorageService();
            // For example, bindAttribute "AttachmentTimeline" gives
            // "OBJ:{objectId},{typeId},AttachmentTimeline". A null bindAttribute drops the
            // trailing part, so files bound under any attribute can match.
            var filter = string.Format("OBJ:{0},{1}{2}", objectId, typeId, bindAttribute == null ? "" : "," + bindAttribute);
            List<DatabaseFile> files = storageService.ListFiles(filter, null);
            return files.Select(file => new FileStorageInfo
            {
                Id = file.FileGuid,
                Name = file.Name
            }).ToArray();
        }

        /// <summary>
        /// Builds a download anchor that opens in a new window. The file name is HTML-encoded for
        /// both the link text and the FileName parameter, and the comment becomes the title.
        /// </summary>
        private static string GetAccessUrl(string name, string comment, Guid fileId, string action)
        {
            return string.Format(
                "<a target=\"_blank\" title=\"{2}\" href=\"/SPS/Forms/AttachmentDownload.aspx?FileID={0}&FileName={1}&Action={3}\">{1}</a>",
                fileId,
                HtmlEncoder.HtmlEncode(name),
                comment,
                action);
        }

        private bool IsRequestChangeDialog(DialogActionContext dialogContext)
        {
            return dialogContext.DialogId == this._requestChangeDialog;
        }
    }

}
