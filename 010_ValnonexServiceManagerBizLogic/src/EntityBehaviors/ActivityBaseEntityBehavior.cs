/*
 * Supplies the shared entity behavior for activity (ticket) records by hooking the read, add,
 * save, saved and modified events of GenericEntityBehavior. On read, OnGetting widens the
 * requested descriptor with the new-information-received columns, and AfterGetting may clear that
 * flag and then prepares dialog defaults, SLA data, filters and configuration, or portal preview
 * flags. On write, OnAdding and OnSaving stamp dates, sanitize HTML, total time tracking and keep
 * parent and child references in step. OnSaved journals manually changed time tracking, and
 * OnModified journals changed reference and pickup fields. Protected helpers for ownership,
 * escalation points, filling from selected tickets and creation journal entries are there for
 * derived behaviors to call.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using Valnonex.Contracts.Common.Security;
    using Valnonex.Contracts.ServiceManagement.DataContracts;
    using Valnonex.ServiceManager.Contracts.DataContracts;
    using Valnonex.Common;
    using Valnonex.Contracts.Platform.Data;
    using Valnonex.Contracts.Platform.Journal;
    using Valnonex.Contracts.ServiceManagement.ServiceContracts;
    using Valnonex.Pandora.BizLogic;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Contracts.Dialog;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Utility;

    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DatabaseFileStorage;
    using talnerex.SPS.Security;
    using talnerex.SPS.Utility.GlobalConfiguration;
    using talnerex.ServiceManager.Common;
    using talnerex.ServiceManager.Common.DataContracts;
    using talnerex.ServiceManager.BizLogic.Components;
    using TicketType = talnerex.SPS.Contracts.ServiceManager.DataContracts.TicketType;

    /// <summary>
    /// T is bound to ActivityBaseRecord so every method can reach ActivityBase, CommonBase and
    /// ActivityTimeTracking without casting. Some services are resolved once and cached in fields;
    /// others are resolved from Resolver on each call.
    /// </summary>
    public abstract class ActivityBaseEntityBehavior<T> : GenericEntityBehavior<T> where T : ActivityBaseRecord
    {
        /// <summary>
        /// Read from global configuration on every access. A context "mx-application-id" equal to
        /// this value marks a request as coming from the portal, which several checks below rely
        /// on.
        /// </summary>
        private Guid PortalApplication => Resolver.Get<global::Valnonex.ServiceRepository.Contracts.Settings.IGlobalConfiguration>().General.PortalApplication;

        /// <summary>
        /// Derived behaviors can override this to name their end-user create dialog; IsReportDialog
        /// compares the current dialog id against it.
        /// </summary>
        protected virtual Guid? EndUserCreateDialogId => null;

        protected global::Valnonex.Hosting.Contracts.IDependencyResolver Resolver { get; }

        protected IDbProvider DbProvider { get; }

        /// <summary>
        /// A new component is built on each access, so it always carries the current settings and
        /// the cached workspace service.
        /// </summary>
        public ActivityBehaviourComponent ActivityBehaviour => new(
            this.DbProvider,
            this.ActivityBehaviourSettings,
            WorkspaceService);

        /// <summary>
        /// Built fresh on each access over the same DbProvider; FillFromTicket uses it to add
        /// relations taken from the selected tickets.
        /// </summary>
        protected ActivityBehaviourRelatedComponent Related => new(this.DbProvider);

        /// <summary>
        /// Rebuilt on every access, so a change in the service desk configuration takes effect on
        /// the next use without restarting the behavior.
        /// </summary>
        public ActivityBehaviourSettings ActivityBehaviourSettings => new()
        {
            KeepOriginalRoleOnEmptyDefaultsFromChangedItem = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.KeepResponsibleRoleOnEmptyDefaultsFromChangedItem,
        };

        /// <summary>
        /// Backing field for the lazily resolved profile; it stays null until UserProfile is first
        /// read.
        /// </summary>
        private global::Valnonex.Pandora.Contracts.IPandoraUserProfile _userProfile;
        /// <summary>
        /// Resolved on first use and then reused for the lifetime of this behavior instance.
        /// </summary>
        protected global::Valnonex.Pandora.Contracts.IPandoraUserProfile UserProfile => _userProfile ?? (_userProfile = Resolver.Get<global::Valnonex.Pandora.Contracts.IPandoraUserProfile>());

        /// <summary>
        /// Backing field for the lazily resolved journal service used by the two AddJournalEntry
        /// helpers.
        /// </summary>
        private global::Valnonex.Contracts.ServiceManagement.ServiceContracts.IJournalService _journalService;
        protected global::Valnonex.Contracts.ServiceManagement.ServiceContracts.IJournalService JournalService => _journalService ?? (_journalService = Resolver.Get<global::Valnonex.Contracts.ServiceManagement.ServiceContracts.IJournalService>());

        /// <summary>
        /// Backing field for the lazily resolved workspace service, shared by AfterGetting and
        /// ActivityBehaviour.
        /// </summary>
        private global::Valnonex.ServiceManager.Contracts.ServiceContracts.IWorkspaceService _workspaceService;
        protected global::Valnonex.ServiceManager.Contracts.ServiceContracts.IWorkspaceService WorkspaceService => _workspaceService ?? (_workspaceService = Resolver.Get<global::Valnonex.ServiceManager.Contracts.ServiceContracts.IWorkspaceService>());

        /// <summary>
        /// Columns that ResetNewInformationReceived reads from the SPSActivityClassBase row;
        /// OnGetting adds them to the descriptor so they are loaded even when the caller did not
        /// ask for them.
        /// </summary>
        private readonly string[] _supplementaryNirAttributes = { "LatestNIRTriggerUser", "LatestNIRTriggerDate", "NewInformationReceived", "ID" };

        protected ActivityBaseEntityBehavior(
            global::Valnonex.Hosting.Contracts.IDependencyResolver resolver)
        {
            // Resolver must be assigned first because DbProvider is resolved through it on the
            // next line.
            this.Resolver = resolver;
            this.DbProvider = this.Resolver.Get<IDbProvider>();
        }

        /// <summary>
        /// Overwrites any priority already on the record with the one the common activity service
        /// derives from the current impact and urgency, so impact and urgency must be set before
        /// calling this.
        /// </summary>
        protected void SetPriority(T dbRecord)
        {
            var commonActivityService = Resolver.Get<talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ICommonActivityService>();

            dbRecord.ActivityBase.Priority = commonActivityService.GetPriorityFromImpactAndUrgency(
                dbRecord.ActivityBase.Impact,
                dbRecord.ActivityBase.Urgency);
        }

        /// <summary>
        /// Only acts when the descriptor already lists children; a descriptor whose Children is
        /// null is passed to the base unchanged.
        /// </summary>
        public override void OnGetting(Guid id, DataDescriptor descriptor)
        {
            if (descriptor.Children != null)
            {
                // Looks up the SPSActivityClassBase child by exact name; if it is absent, a new
                // one is created and appended.
                var spsActivityClassBase = descriptor.Children.FirstOrDefault(c => c.Name == "SPSActivityClassBase");
                if (spsActivityClassBase == null)
                {
                    spsActivityClassBase = new DataDescriptor
                    {
                        Name = "SPSActivityClassBase"
                    };
                    // Children is an array, so appending means building a new array that holds the
                    // old entries plus the new child.
                    descriptor.Children = descriptor.Children.Concat(new[] { spsActivityClassBase }).ToArray();
                }
                
                // A child with no column list gets exactly the four NIR columns plus
                // VisibleInServiceAvailabilityCenter.
                if (spsActivityClassBase.Children == null)
                {
                    var attributes = _supplementaryNirAttributes.Select(a => new DataDescriptor(a)).ToList();
                    attributes.Add(new DataDescriptor("VisibleInServiceAvailabilityCenter"));

                    spsActivityClassBase.Children = attributes.ToArray();
                }
                else
                {
                    var attributes = spsActivityClassBase.Children.ToList();
                    // Adds only the NIR names not already requested. Example: with children ID and
                    // Subject, the three missing NIR names are added and ID is not added a second
                    // time.
                    attributes.AddRange(_supplementaryNirAttributes.Where(w => attributes.All(a => a.Name != w)).Select(a => new DataDescriptor(a)));
                    // Unlike the NIR names, this column is appended without checking whether it is
                    // already in the list.
                    attributes.Add(new DataDescriptor("VisibleInServiceAvailabilityCenter"));
                    
                    spsActivityClassBase.Children = attributes.ToArray();
                }
            }

            // The base call comes last so that it loads data using the widened descriptor.
            base.OnGetting(id, descriptor);
        }
        
        /// <summary>
        /// Returns true only when it has written NewInformationReceived = 0 to the database;
        /// AfterGetting then uses that result to refresh the timestamps it already loaded.
        /// </summary>
        private bool ResetNewInformationReceived(MinimalEntity minimalEntity, DialogActionContext dialogContext)
        {
            var activityDialogSettings = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;
            // When neither clearing option is enabled in the service desk configuration, the flag
            // is never touched.
            if (!activityDialogSettings.RemoveNewInformationReceivedFlagWhenOpeningPreview &&
                !activityDialogSettings.RemoveNewInformationReceivedFlagWhenEditingForAllUsers)
            {
                return false;
            }

            // Requests whose application id matches the portal application never clear the flag,
            // so portal views leave it set for service desk users.
            if (dialogContext.Context.TryGetValue("mx-application-id", out var appIdObj) &&
                ConvertHelper.ParseGuid(appIdObj).Equals(PortalApplication))
            {
                return false;
            }

            // Assumes the entity holds at least one SPSActivityClassBase row, with the columns
            // that OnGetting added to the descriptor.
            var row = minimalEntity.GeDataTable("SPSActivityClassBase").Rows[0];
            if (!ConvertHelper.ParseBool(row["NewInformationReceived"]))
            {
                return false;
            }

            var latestNirTriggerUser = ConvertHelper.ParseGuid(row["LatestNIRTriggerUser"]);
            var latestNirTriggerDate = ConvertHelper.ParseDateTime(row["LatestNIRTriggerDate"]);
            // Keeps the flag the current user has just raised. Example: if this user triggered it
            // at 12:00:00 UTC, a read at 12:00:03 keeps it, while a read at 12:00:06 or a read by
            // another user clears it.
            if (latestNirTriggerUser == UserProfile.UserId && latestNirTriggerDate > DateTime.UtcNow.AddSeconds(-5.0))
            {
                return false;
            }
            
            // Because && binds tighter than ||, this reads as (preview option and Form widget) or
            // (editing option and Dialog widget). With only the preview option on, opening an edit
            // dialog does not clear the flag.
            if (activityDialogSettings.RemoveNewInformationReceivedFlagWhenOpeningPreview &&
                dialogContext.WidgetType == ContentWidgetType.Form ||
                activityDialogSettings.RemoveNewInformationReceivedFlagWhenEditingForAllUsers &&
                dialogContext.WidgetType == ContentWidgetType.Dialog)
            {
                // Writes 0 straight to the stored row matched by ID; the loaded row in
                // minimalEntity still holds the old flag value.
                DbProvider.Update(
                    "SPSActivityClassBase",
                    "NewInformationReceived",
                    "0 as NewInformationReceived",
                    $"[ID] = '{ConvertHelper.ParseGuid(row["ID"])}'");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does work only for dialog contexts that carry a context dictionary. The Dialog widget
        /// path fills edit-form defaults and configuration, and the Form widget path fills portal
        /// preview flags.
        /// </summary>
        public override void AfterGetting(MinimalEntity minimalEntity,
            BehaviorActionContext context)
        {
            // Any other context type becomes null here, and the check below then returns at once.
            var dialogContext = context as DialogActionContext;
            if (dialogContext?.Context == null)
            {
                return;
            }

            // Read once and shared by both branches below.
            var globalConfig = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;
            
            var entityName = dialogContext.EntityName;
            // The database update changed the stored timestamps, so both TimeStamp values in the
            // loaded entity are re-read; without this the entity would still carry the values read
            // before the update.
            if (ResetNewInformationReceived(minimalEntity, dialogContext))
            {
                var targetRow = minimalEntity.GeDataTable(entityName).Rows[0];

                // Item1 is the entity's own TimeStamp and Item2 is the TimeStamp of its related
                // SPSActivityClassBase row, read in a single query keyed by ID.
                var result = DbProvider.GetData(
                    entityName,
                    "TimeStamp as CiTimeStamp, RelatedSPSActivityClassBase.TimeStamp as DdTimeStamp",
                    $"ID = '{ConvertHelper.ParseGuid(targetRow["ID"])}'",
                    r => (r["CiTimeStamp"], r["DdTimeStamp"]));
                
                if (result.Length > 0)
                {
                    targetRow["TimeStamp"] = result[0].Item1;
                    minimalEntity.GeDataTable("SPSActivityClassBase").Rows[0]["TimeStamp"] = result[0].Item2;
                }
            }

            // Most of the defaults below are written into this row, so the values the dialog shows
            // are the ones changed here.
            var ticketRow = minimalEntity.GeDataTable("SPSActivityClassBase").Rows[0];

            // Without workspaces enabled, workspace stays null, and both the category default and
            // the workspace entries in Configuration fall back accordingly.
            var workspace = globalConfig.EnableWorkspaces ? WorkspaceService.GetUserCurrentWorkspace() : null;

            if (dialogContext.WidgetType == ContentWidgetType.Dialog)
            {
                // Sets specific settings to edit forms
                var initiator = ConvertHelper.ParseGuid(ticketRow["Initiator"]);
                // Details of the current initiator are passed to the client under "UserDetails".
                var activityService = this.Resolver.Get<IActivityService>();
                minimalEntity.InitialProperties.Add("UserDetails", activityService.GetUserDetails(initiator));

                // The first value is the affected asset id, despite the variable name; all three
                // values are Guid.Empty when the entity has no SPSActivityClassIncident table.
                var (incident, serviceId, quickCall) = GetIncidentInfo(minimalEntity);

                // A quick call template is consulted only while creating, so editing an existing
                // ticket never re-applies template values.
                var quickCallTemplateInfo = dialogContext.IsNewObject ? GetQuickCall(quickCall) : null;
                // Ticket type comes from the template classification if there is a template;
                // otherwise it comes from licensing, the action name and the entity name.
                var ticketType = GetTicketType(dialogContext, quickCallTemplateInfo);

                var categoryId = ConvertHelper.ParseGuid(ticketRow["Category"]);
                // Default categories apply only to new tickets without a template. A workspace
                // default category wins unless it is empty or this is a report dialog; otherwise
                // the default for the ticket type is used, and task, problem and change keep the
                // existing category.
                if (dialogContext.IsNewObject && quickCallTemplateInfo == null)
                {
                    if (workspace != null && workspace.DefaultCategory != Guid.Empty && !this.IsReportDialog(dialogContext))
                    {
                        ticketRow["Category"] = categoryId = workspace.DefaultCategory;
                    }
                    else
                    {
                        ticketRow["Category"] = categoryId = ticketType switch
                        {
                            TicketType.Incident => globalConfig.DefaultCategoryIncidents,
                            TicketType.Ticket => globalConfig.DefaultCategoryTickets,
                            TicketType.ServiceRequest => globalConfig.DefaultCategoryServiceRequests,
                            _ => categoryId
                        };
                    }
                }

                // Category defaults are fetched under the same condition as above, so a ticket
                // created from a quick call template is not overwritten by category values.
                var categoryInfo = dialogContext.IsNewObject && quickCallTemplateInfo == null ? GetCategoryInfo(categoryId) : null;
                // A null categoryInfo leaves the row unchanged.
                UpdateActivityClass(categoryInfo, ticketRow);

                // Supplies the report filters, the users filter and the general filters added
                // below.
                var service = Resolver.Get<global::Valnonex.ServiceManager.Contracts.ServiceContracts.IIncidentManagementService>();
                // Report (portal) dialogs get report filters and no SLA. A change request in a
                // report dialog returns early, so it receives no Filters or Configuration entries.
                if (this.IsReportDialog(dialogContext))
                {
                    if (entityName == "SVMChangeRequestType")
                    {
                        // Impact, urgency, subject, description, classification and change type
                        // are copied from the default change template when one exists.
                        var defChangeTempl = activityService.GetDefaultChangeTemplate();
                        if (defChangeTempl != null)
                        {
                            ticketRow["Impact"] = defChangeTempl.Impact;
                            ticketRow["Urgency"] = defChangeTempl.Urgency;
                            ticketRow["Subject"] = defChangeTempl.Summary;
                            ticketRow["DescriptionHTML"] = defChangeTempl.Description;

                            // Assumes the change request entity loaded an SVMActivityClassChange
                            // table with at least one row.
                            var row2 = minimalEntity.GeDataTable("SVMActivityClassChange").Rows[0];
                            row2["ChangeClassification"] = defChangeTempl.ChangeClassification;
                            row2["ChangeType"] = defChangeTempl.TypeOfChange;

                            minimalEntity.InitialProperties.Add("ChangeType", defChangeTempl.TypeOfChange);
                        }
                        // The return happens even when no default template exists, so this path
                        // ends here in both cases.
                        return;
                    }

                    // The initiator is passed with false to pick the report variant of the user
                    // filters.
                    minimalEntity.InitialProperties.Add("UsersFilter", service.GetReportFilters(initiator, false));
                }
                else
                {
                    // The SLA is worked out from the defaults already written to the row, so the
                    // category and impact chosen above feed into it.
                    var sla = GetSla(ticketRow, initiator, categoryId, incident, serviceId, ticketType);
                    minimalEntity.InitialProperties.Add("Sla", sla);

                    minimalEntity.InitialProperties.Add("UsersFilter", service.GetUsersFilter());
                }

                // Reached by every Dialog path except the early change request return.
                minimalEntity.InitialProperties.Add("Filters", service.GetFilters(initiator));

                // Without the license checked by name, the client's ticket default category falls
                // back to the incidents category. The status lists are comma-separated integers:
                // "1, 3" becomes [1, 3], an empty or null setting becomes null, and int.Parse
                // throws on any entry that is not a number.
                minimalEntity.InitialProperties.Add(
                "Configuration",
                new Dictionary<string, object>
                {
                    { "TicketType", ticketType },
                    { "DefaultCategoryTickets", talnerex.SPS.Licensing.Provider.Instance.IsLicensed("M42ServiceRequestManagement") ? globalConfig.DefaultCategoryTickets : globalConfig.DefaultCategoryIncidents },
                    { "DefaultCategoryTasks", globalConfig.DefaultCategoryTasks },
                    { "DefaultCategoryProblems", globalConfig.DefaultCategoryProblems },
                    { "DefaultCategoryChanges", globalConfig.DefaultCategoryChanges },
                    { "DefaultCategoryIncidents", globalConfig.DefaultCategoryIncidents },
                    { "DefaultCategorySericeRequests", globalConfig.DefaultCategoryServiceRequests },
                    { "UsePrefillAsset", globalConfig.UsePrefillAsset },
                    { "InheritTicketOwnershipFromInitiator", globalConfig.InheritTicketOwnershipFromInitiator },
                    { "InheritTaskOwnershipFromInitiator", globalConfig.InheritTaskOwnershipFromInitiator },
                    { "DefaultResponsibleRoleTasks", globalConfig.DefaultResponsibleRoleTasks },
                    { "TicketAndServiceRequestEnabled", globalConfig.TicketAndServiceRequestEnabled },
                    { "EnableKnowledgeBaseSearchDuringTicketCreation", globalConfig.EnableKnowledgeBaseSearchDuringTicketCreation },
                    { "EnableKnowledgeBaseSearchDuringTicketCreationServiceDesk", globalConfig.EnableKnowledgeBaseSearchDuringTicketCreationServiceDesk },
                    { "EnableKnowledgeBaseKeywordsOnlySearch", globalConfig.EnableKnowledgeBaseKeywordsOnlySearch },
                    { "ExcludeUsersWhereStatusIn", globalConfig.ExcludeUsersWhereStatusIn },
                    {
                        "ExcludeUsersIds",
                        string.IsNullOrEmpty(globalConfig.ExcludeUsersWhereStatusIn)
                            ? null
                            : globalConfig.ExcludeUsersWhereStatusIn.Split(',')
                                .Select(s => int.Parse(s.Trim())).ToArray()
                    },
                    {
                        "ExcludeComputersWhereStatusIn",
                        string.IsNullOrEmpty(globalConfig.ExcludeComputersWhereStatusIn)
                            ? null
                            : globalConfig.ExcludeComputersWhereStatusIn.Split(',')
                                .Select(s => int.Parse(s.Trim())).ToArray()
                    },
                        {"DefaultCategoryWorkspace", workspace?.DefaultCategory},
                        {"DefaultResponsibleRoleWorkspace", workspace?.DefaultRole},
                });
            }
            else if (dialogContext.WidgetType == ContentWidgetType.Form && IsTicketForEndUserPreview(dialogContext))
            {
                // The count below is limited by AND ID to this one ticket, so it is either 0 or 1,
                // and 0 means the preview is read-only for the current user.
                var id = ticketRow["ID"];
                //IsNotEditablePreview = portal user is NOT initiator, proxy or attached user
                var count = this.DbProvider.GetRecordCount(
                    "SPSActivityClassBase",
                    $"(ID IN SUBQUERY(SPSActivityClassBase as a, a.id, a.initiator = '{this.UserProfile.UserId}') or " +
                    $"ID IN SUBQUERY(SPSActivityClassBase as a, a.id, a.initiator.ActualProxyPerson = '{this.UserProfile.UserId}') or " +
                    $" (ID IN SUBQUERY([SchemaRelation-SPSActivityClassBase2SPSUserClassBase] as attachedUsers, attachedUsers.AttachedUsers, attachedUsers.AttachedActivities = '{this.UserProfile.UserId}'))) " +
                    $"AND ID = '{id}'");

                // The state is read from the SPSCommonClassBase row and not from the activity row.
                var timeStampRows = minimalEntity.GeDataTable("SPSCommonClassBase").Rows[0];
                var state = ConvertHelper.ParseInt(timeStampRows["State"]);

                var closedDate = ConvertHelper.ParseDateTime(ticketRow["ClosedDate"]);

                var (_, _, quickCall) = GetIncidentInfo(minimalEntity);
                // A preview normally opens an existing ticket, so no template is loaded and the
                // type comes from licensing and the entity name.
                var quickCallTemplateInfo = dialogContext.IsNewObject ? GetQuickCall(quickCall) : null;
                var ticketType = GetTicketType(dialogContext, quickCallTemplateInfo);
                
                // Reopen is offered only in state 204. Incidents and service requests are also
                // limited by days after closing: closed on day D with a limit of 3, it is visible
                // on D, D+1 and D+2 in UTC. Other ticket types in state 204 always show it.
                var isReopenVisible = state == 204;
                if (state == 204 && (ticketType == TicketType.Incident || ticketType == TicketType.ServiceRequest))
                {
                    isReopenVisible = closedDate.Date.AddDays(globalConfig.DaysAllowedToReopenClosedTicket) > DateTime.UtcNow.Date;
                }

                minimalEntity.InitialProperties.Add(
                    "Configuration",
                    new Dictionary<string, object>
                    {
                        { "IsNotEditablePreview", count == 0 },
                        { "IsReopenVisible", isReopenVisible }
                    });
            }
        }

        /// <summary>
        /// Impact and urgency are always taken from the category. Subject and description are
        /// replaced only when the category supplies non-blank text, so blank category text keeps
        /// what the user or template entered.
        /// </summary>
        private static void UpdateActivityClass(CategoryInfo categoryInfo, DataRow activityClass)
        {
            if (categoryInfo == null)
            {
                return;
            }

            activityClass["Impact"] = categoryInfo.Impact;
            activityClass["Urgency"] = categoryInfo.Urgency;
            if (!string.IsNullOrWhiteSpace(categoryInfo.Summary))
            {
                activityClass["Subject"] = categoryInfo.Summary;
            }

            if (!string.IsNullOrWhiteSpace(categoryInfo.Description))
            {
                activityClass["DescriptionHTML"] = categoryInfo.Description;
            }
        }

        /// <summary>
        /// An empty id returns null without calling the service, and the caller treats null as "no
        /// template".
        /// </summary>
        private QuickCallTemplateInfo GetQuickCall(Guid quickCallId)
        {
            return quickCallId == Guid.Empty ? null : Resolver.Get<IActivityService>().GetQuickCallTemplateInfo(quickCallId);
        }

        /// <summary>
        /// An empty category id returns null, which UpdateActivityClass treats as "nothing to
        /// apply".
        /// </summary>
        private CategoryInfo GetCategoryInfo(Guid categoryId)
        {
            return categoryId == Guid.Empty ? null : Resolver.Get<IActivityService>().GetCategoryInfo(categoryId);
        }

        /// <summary>
        /// Works out the type in this order: quick call template classification, Incident when
        /// unlicensed, the action name for new objects, the entity name, and Incident as the last
        /// default.
        /// </summary>
        private static TicketType GetTicketType(DialogActionContext dialogActionContext, QuickCallTemplateInfo quickCall)
        {
            if (quickCall != null)
            {
                // The template classification is cast directly to TicketType, so its numbering
                // must match the enum.
                return (TicketType)quickCall.Classification;
            }

            var ticketType = TicketType.Incident;
            var isSet = true;

            // Without the license, every ticket without a template is treated as an Incident,
            // whatever the action or entity.
            if (!talnerex.SPS.Licensing.Provider.Instance.IsLicensed("M42ServiceRequestManagement"))
            {
                return ticketType;
            }

            // The action name counts only while creating and only when the context holds a
            // non-null "mx-action-name".
            if (dialogActionContext.IsNewObject && dialogActionContext.Context.TryGetValue("mx-action-name", out var ctx) && ctx != null)
            {
                switch (ctx.ToString())
                {
                    case "AddIncident":
                    case "AddIncidentEqm":
                    case "generic.newSPSActivityTypeIncident":
                        ticketType = TicketType.Incident;
                        break;
                    case "AddServiceRequest":
                    case "AddServiceRequestEqm":
                    case "generic.newSPSActivityTypeServiceRequest":
                        ticketType = TicketType.ServiceRequest;
                        break;
                    case "generic.newSPSActivityTypeTicket":
                    case "UUX.QC.CreateTicket":
                    case "ReportNewTicket":
                        ticketType = TicketType.Ticket;
                        break;
                    case "generic.newSPSActivityTypeBase":
                    case "UUX.Incident.CreateTask":
                    case "UUX.Incident.CreateTaskSAM":
                        ticketType = TicketType.Task;
                        break;
                    case "generic.newSPSActivityTypeGroupTicket":
                    case "UUX.Incident.CreateProblem":
                        ticketType = TicketType.Problem;
                        break;
                    case "generic.newSVMChangeRequestType":
                    case "UUX.Incident.CreateChange":
                        ticketType = TicketType.Change;
                        break;
                    default:
                        // An unknown action name clears isSet so that the entity name decides
                        // instead.
                        isSet = false;
                        break;
                }
            }
            else
            {
                isSet = false;
            }

            // Once an action name has matched, the entity name is ignored; an entity name that
            // matches no case leaves Incident.
            if (!isSet && dialogActionContext.EntityName != null)
            {
                switch (dialogActionContext.EntityName)
                {
                    case "SPSActivityTypeIncident":
                        ticketType = TicketType.Incident;
                        break;
                    case "SPSActivityTypeServiceRequest":
                        ticketType = TicketType.ServiceRequest;
                        break;
                    case "SPSActivityTypeTicket":
                        ticketType = TicketType.Ticket;
                        break;
                    case "SPSActivityTypeBase":
                        ticketType = TicketType.Task;
                        break;
                    case "SPSActivityTypeGroupTicket":
                        ticketType = TicketType.Problem;
                        break;
                    case "SVMChangeRequestType":
                        ticketType = TicketType.Change;
                        break;
                }
            }

            return ticketType;
        }
        
        /// <summary>
        /// Reads asset, service and quick call from the incident table; each missing column or
        /// value becomes Guid.Empty through GetValue and the ParseGuid default.
        /// </summary>
        private static Tuple<Guid, Guid, Guid> GetIncidentInfo(MinimalEntity minimalEntity)
        {
            var incident = Guid.Empty;
            var service = Guid.Empty;
            var quickCall = Guid.Empty;
            var incidentActivityClass = minimalEntity.GeDataTable("SPSActivityClassIncident");
            if (incidentActivityClass != null)
            {
                // Expects at least one row once the table exists.
                var row = incidentActivityClass.Rows[0];
                // AssetAffected is preferred, and Asset is used only when AssetAffected is empty.
                incident = ConvertHelper.ParseGuid(GetValue(row, "AssetAffected"), Guid.Empty);

                if (incident == Guid.Empty)
                {
                    incident = ConvertHelper.ParseGuid(GetValue(row, "Asset"), Guid.Empty);
                }

                // when bearer token is used to open a request from the outside, than SPSActivityClassIncident has a Null value in service and serviceAffected 
                service = ConvertHelper.ParseGuid(GetValue(row, "ServiceAffected"), Guid.Empty);
                // Falls back to the Service column of the base table.
                if (service == Guid.Empty)
                {
                    var activityClassBase = minimalEntity.GeDataTable("SPSActivityClassBase")?.Rows[0];
                    if (activityClassBase != null)
                    {
                        service = ConvertHelper.ParseGuid(GetValue(activityClassBase, "Service"), Guid.Empty);
                    }
                }

                // An empty quick call id makes GetQuickCall return null.
                quickCall = ConvertHelper.ParseGuid(GetValue(row, "QuickCall"), Guid.Empty);
            }

            return new Tuple<Guid, Guid, Guid>(incident, service, quickCall);
        }

        /// <summary>
        /// Returns null for a column the table does not hold, so callers can read optional columns
        /// without an exception and get their parse defaults.
        /// </summary>
        private static object GetValue(DataRow row, string parameter)
        {
            return row.Table.Columns.Contains(parameter) ? row[parameter] : null;
        }

        /// <summary>
        /// Builds the SLA lookup from the row and the passed ids and returns the SlaInfo from the
        /// activity service, despite the variable being named id. A missing or unparsable impact or
        /// urgency goes in as 0.
        /// </summary>
        private SlaInfo GetSla(DataRow activityClass, Guid initiator, Guid category, Guid asset, Guid service, TicketType ticketType)
        {
            // A service passed as empty falls back to the row's Service column.
            if (service == Guid.Empty)
            {
                service = ConvertHelper.ParseGuid(GetValue(activityClass, "Service"), Guid.Empty);
            }

            var id = Resolver.Get<IActivityService>().GetSuitableSLAsForTicket(new TicketInfoForSla
            {
                Asset = asset,
                Service = service,
                Category = category,
                User = initiator,
                Impact = ConvertHelper.ParseInt(GetValue(activityClass, "Impact"), 0),
                Priority = -1, // Priority is not used for SLA calculation now. so value -1 is fine
                Urgency = ConvertHelper.ParseInt(GetValue(activityClass, "Urgency"), 0),
                TicketType = ticketType
            });

            return id;
        }

        /// <summary>
        /// The base call runs first; then the creation time is stamped and the ticket is flagged as
        /// new information, raised by the current user. Because of that,
        /// ResetNewInformationReceived will not clear the flag for this user within the first five
        /// seconds.
        /// </summary>
        public override void OnAdding(T dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            dbRecord.ActivityBase.CreatedDate = DateTime.UtcNow;
            dbRecord.ActivityBase.LatestNirTriggerUser = UserProfile.UserId;
            dbRecord.ActivityBase.LatestNirTriggerDate = DateTime.UtcNow;
            dbRecord.ActivityBase.NewInformationReceived = true;
        }

        /// <summary>
        /// Sanitizes HTML, stamps the creator and communication title for non-report dialogs,
        /// totals time tracking, clears reverse child references, and raises the flag when a
        /// journal entry was added. Only the sanitizing and time tracking steps run for every
        /// context.
        /// </summary>
        public override void OnSaving(T dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            var activityBase = dbRecord.ActivityBase;

            // A null description or solution is sanitized as an empty string, so null is saved as
            // "".
            activityBase.Description = Valnonex.Common.Html.Helpers.HtmlSanitizer.SanitizeHtml(activityBase.Description ?? "");
            activityBase.Solution = Valnonex.Common.Html.Helpers.HtmlSanitizer.SanitizeHtml(activityBase.Solution ?? "");

            // Portal report dialogs skip the creator default and the communication title.
            if (context is DialogActionContext dialogActionContext && !this.IsReportDialog(dialogActionContext))
            {
                // An existing creator is kept; only a null or empty one is replaced by the current
                // user.
                if (activityBase.Creator.GetValueOrDefault() == Guid.Empty)
                {
                    activityBase.Creator = UserProfile.UserId;
                }

                // CommunicationTitle is taken from the InitialData object of the raw dialog JSON
                // only when it is a JSON string; any other token type leaves the title unchanged.
                var jObject = Newtonsoft.Json.Linq.JObject.Parse(dialogActionContext.RawData);
                if (jObject.TryGetValue("InitialData", out var spsActivityClassBaseToken) && spsActivityClassBaseToken is Newtonsoft.Json.Linq.JObject spsActivityClassBaseJObject &&
                    spsActivityClassBaseJObject.TryGetValue("CommunicationTitle", out var communicationTitleToken) &&
                    communicationTitleToken is Newtonsoft.Json.Linq.JValue communicationTitleTokenJValue &&
                    communicationTitleTokenJValue.Type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    activityBase.CommunicationTitle = communicationTitleTokenJValue.Value as string;
                }
            }

            // Sums minutes over non-deleted records; for example 135 minutes gives "2h 15m" and 0
            // gives "0h 0m".
            var time = 0;
            var ttRecords = dbRecord.ActivityTimeTracking.Where(x => x.IsDeleted == false);
            foreach (var ttRecord in ttRecords)
            {
                time += ConvertHelper.ParseInt(ttRecord.Minutes);

                // DateTime.MinValue marks a record that has no creation time yet; it is stamped
                // with the current UTC time.
                if (ttRecord.CreatedDate == DateTime.MinValue)
                {
                    ttRecord.CreatedDate = DateTime.UtcNow;
                }
            }

            var hours = time / 60;
            var minutes = time % 60;
            dbRecord.ActivityBase.WorkingTimeDisplayString = $"{hours}h {minutes}m";

            // The reference cleanup and the flag update below need the underlying SPSObject, so
            // other adapter sources stop here.
            if (dbRecord.Adapter.Source is not SPSObject spsObject)
            {
                return;
            }

            // Each removed child reference is a (parent, child) pair. For pairs whose parent is
            // this record, the same child id is also removed from this object's ParentActivities
            // relation.
            var removedRefs = spsObject.Related["SPSActivityClassBase", "ChildActivities"].GetRemovedRefs();
            foreach (var removedRef in removedRefs)
            {
                var (parentId, childId) = removedRef;
                if (parentId != dbRecord.ActivityBase.Id)
                {
                    continue;
                }

                spsObject.Related["SPSActivityClassBase", "ParentActivities"].RemoveRef(childId);
            }
            
            // The raw data is parsed again here because this part runs for every dialog context,
            // report dialogs included.
            if (context is DialogActionContext dialogContext)
            {
                var jObject = Newtonsoft.Json.Linq.JObject.Parse(dialogContext.RawData);

                // Only a real JSON boolean true counts; the flag is then written and saved at once
                // through spsObject.Update().
                if (jObject?["SPSActivityClassBase"]?["NewJournalEntryAdded"] is { Type: Newtonsoft.Json.Linq.JTokenType.Boolean } newJournalEntryAdded && (bool)newJournalEntryAdded)
                {
                    spsObject["SPSActivityClassBase"]["NewInformationReceived"] = 1;
                    spsObject.Update();
                }
            }
        }

        /// <summary>
        /// Runs only when automatic time tracking is enabled for the current user and the context
        /// holds the previous record, so it applies to updates that carry an old value.
        /// </summary>
        public override void OnSaved(T dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);

            var autoTimeTrackingService = Resolver.Get<IAutoTimeTrackingService>();
            var userID = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;
            if (autoTimeTrackingService.IsEnabled(userID) && context.OldValue is ActivityBaseRecord oldValue)
            {
                var newTimeTrackingRecords = new List<Utility.CheckTimeTrackingRecordResult>();
                var modifiedTimeTrackingRecords = new List<Utility.CheckTimeTrackingRecordResult>();
                var affectedTimeTrackingRecords = new List<Guid>();

                // Each non-deleted record is checked against the old list; only new or changed
                // records are collected, and all other results are ignored.
                foreach (var newRecord in dbRecord.ActivityTimeTracking.Where(x => x.IsDeleted == false))
                {
                    Utility.CheckTimeTrackingRecordResult ttResult = Utility.TimeTrackingHelper.CheckTimeTrackingRecord(newRecord, oldValue.ActivityTimeTracking);

                    switch (ttResult.ResultType)
                    {
                        case Utility.CheckTimeTrackingRecordResultType.IsNew:
                            affectedTimeTrackingRecords.Add(newRecord.Id);
                            newTimeTrackingRecords.Add(ttResult);
                            break;
                        case Utility.CheckTimeTrackingRecordResultType.Changed:
                            affectedTimeTrackingRecords.Add(newRecord.Id);
                            modifiedTimeTrackingRecords.Add(ttResult);
                            break;
                    }
                }

                // All new and changed records are marked ManuallyChanged = 1 in one update built
                // as an IN condition over their ids.
                if (affectedTimeTrackingRecords.Count > 0)
                {
                    DbProvider.Update("SPSActivityClassTimeTracking", "ManuallyChanged", "1 AS ManuallyChanged", Valnonex.Common.AsqlHelper.BuildInCondition("ID", affectedTimeTrackingRecords));

                    var journalService = Resolver.Get<Valnonex.Contracts.ServiceManagement.ServiceContracts.IJournalService>();

                    // One journal entry covers all new records, with one formatted line per
                    // record. Entry type 303 is passed to the journal helper unchanged.
                    if (newTimeTrackingRecords.Count > 0)
                    {
                        var entryText = Valnonex.Resources.GRM.GetString(typeof(Valnonex.ServiceManager.BizLogic.Services.TimeTrackingService), "AddTTRecordManually");
                        var strBuilder = new StringBuilder();
                        foreach (var ttResult in newTimeTrackingRecords)
                        {
                            // "<br />" goes only between items, so the first line has no leading
                            // separator; AppendLine also adds a newline after each line.
                            if (strBuilder.Length > 0)
                            {
                                strBuilder.Append("<br />");
                            }

                            var duration = Utility.TimeTrackingHelper.ConvertDurationToTimeSpan(ttResult.NewDuration, true);
                            strBuilder.AppendLine(string.Format(entryText, Utility.TimeTrackingHelper.GetActivityTypeDisplayName(ttResult.NewActivityType), duration));
                        }

                        var journalEntry = Utility.TimeTrackingHelper.CreateTimeTrackingJournalEntity(dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID"), dbRecord.Id, strBuilder.ToString(), userID, 303);

                        journalService.AddJournalEntry(journalEntry);
                    }

                    // A record whose activity type and duration both changed adds two lines, one
                    // per flag, to a single entry of type 304.
                    if (modifiedTimeTrackingRecords.Count > 0)
                    {
                        var entryTextType = Valnonex.Resources.GRM.GetString(typeof(Valnonex.ServiceManager.BizLogic.Services.TimeTrackingService), "ChangeTTRecordActivityTypeManually");
                        var entryTextDuration = Valnonex.Resources.GRM.GetString(typeof(Valnonex.ServiceManager.BizLogic.Services.TimeTrackingService), "ChangeTTRecordDurationTypeManually");

                        var strBuilder = new StringBuilder();
                        foreach (var ttResult in modifiedTimeTrackingRecords)
                        {
                            if (ttResult.ResultChanges.HasFlag(Utility.CheckTimeTrackingRecordChanges.ActivityType))
                            {
                                if (strBuilder.Length > 0)
                                {
                                    strBuilder.Append("<br />");
                                }

                                strBuilder.AppendLine(string.Format(entryTextType, Utility.TimeTrackingHelper.GetActivityTypeDisplayName(ttResult.OldActivityType), Utility.TimeTrackingHelper.GetActivityTypeDisplayName(ttResult.NewActivityType)));
                            }

                            if (ttResult.ResultChanges.HasFlag(Utility.CheckTimeTrackingRecordChanges.Duration))
                            {
                                if (strBuilder.Length > 0)
                                {
                                    strBuilder.Append("<br />");
                                }

                                strBuilder.AppendLine(string.Format(entryTextDuration, Utility.TimeTrackingHelper.ConvertDurationToTimeSpan(ttResult.OldDuration, true), Utility.TimeTrackingHelper.ConvertDurationToTimeSpan(ttResult.NewDuration, true)));
                            }
                        }

                        var journalEntry = Utility.TimeTrackingHelper.CreateTimeTrackingJournalEntity(dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID"), dbRecord.Id, strBuilder.ToString(), userID, 304);

                        journalService.AddJournalEntry(journalEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one journal entry for each listed field whose old value exists and differs from
        /// the new one. With no old record every old value is null, so nothing is journaled.
        /// </summary>
        public override void OnModified(T dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            // Check pickups changed
            var oldValue = context.OldValue as ActivityBaseRecord;

            // Each tuple holds the entry type, the class name passed to the journal, the old value
            // and the new value. Initiator and SLA pick their entry type from the old value: an
            // empty old initiator gives 79, otherwise 78.
            var fields = new List<(int, string, object, object)>
            {
                (71, "SPSScCategoryClassBase", oldValue?.ActivityBase.Category, dbRecord.ActivityBase.Category),
                (74, "SPSScRoleClassBase", oldValue?.ActivityBase.RecipientRole, dbRecord.ActivityBase.RecipientRole),

                // Nullable value 
                (oldValue?.ActivityBase.Initiator == Guid.Empty ? 79 : 78, "SPSUserClassBase", oldValue?.ActivityBase.Initiator, dbRecord.ActivityBase.Initiator),
                (oldValue?.ActivityBase.SLA == Guid.Empty ? 91 : 87, "SVCServiceLevelAgreementClassBase", oldValue?.ActivityBase.SLA, dbRecord.ActivityBase.SLA),
                (88, "SVCServiceLevelAgreementClassBase", oldValue?.ActivityBase.OLA ?? Guid.Empty, dbRecord.ActivityBase.OLA ?? Guid.Empty),

                // Pickups are stored as int32 values. So we need some special handling for them
                (75, "SPSActivityPickupPriority", oldValue?.ActivityBase.Priority, dbRecord.ActivityBase.Priority),
                (76, "SVMActivityPickupImpact", oldValue?.ActivityBase.Impact, dbRecord.ActivityBase.Impact),
                (77, "SVMActivityPickupUrgency", oldValue?.ActivityBase.Urgency, dbRecord.ActivityBase.Urgency),
            };

            foreach (var (entryType, pickupClass, oldPickupValue, newPickupValue) in fields)
            {
                // Equals compares the boxed values, so a nullable Guid and a Guid with the same
                // value count as equal and are skipped.
                if (oldPickupValue == null || Equals(oldPickupValue, newPickupValue))
                {
                    continue;
                }

                // The creation type is passed only when the context is an ActivityActionContext
                // that carries one; otherwise the entry gets null.
                int? creationType = default;

                if (context is Valnonex.ServiceManager.Contracts.DataContracts.ActivityActionContext activityActionContext && activityActionContext.CreationType.HasValue)
                {
                    creationType = (int)activityActionContext.CreationType.Value;
                }

                // The runtime type of the new value chooses the helper: int values are pickups,
                // and everything else is treated as a Guid reference.
                if (newPickupValue is int)
                {
                    var pickupNewValue = (int)newPickupValue;
                    AddJournalEntryPickupIfChanged(dbRecord.Id, entryType, pickupClass, (int)oldPickupValue, pickupNewValue, creationType);
                }
                else
                {
                    AddJournalEntryIfChanged(dbRecord.Id, entryType, pickupClass, (Guid)oldPickupValue, (Guid)newPickupValue, creationType);
                }
            }
        }
        
        /// <summary>
        /// A queue profile takes precedence and copies its cost center, location and OU, with
        /// missing values as Guid.Empty. Otherwise ownership is set only for a new record or a
        /// changed initiator, and on an update only when InheritTaskOwnershipFromInitiator is on.
        /// </summary>
        protected void SetOwnership(ActivityBaseRecord dbRecord, ActivityBaseRecord oldRecord)
        {
            var queueProfileId = dbRecord.ActivityBase.QueueProfile;

            if (queueProfileId != Guid.Empty)
            {
                // No matching queue profile row means ownership is left unchanged.
                var data = DbProvider.GetData("ITSMEQMClassBase", "CostCenter, Location, OU", $"ID = '{queueProfileId}'");
                if (data.Rows.Count > 0)
                {
                    var row = data.Rows[0];
                    ActivityHelper.SetOwnership((SPSObject)dbRecord.Adapter.Source, row.Field<Guid?>("CostCenter") ?? Guid.Empty, row.Field<Guid?>("Location") ?? Guid.Empty, row.Field<Guid?>("OU") ?? Guid.Empty);
                }
            }
            else if (oldRecord == null || oldRecord.ActivityBase.Initiator != dbRecord.ActivityBase.Initiator)
            {
                var source = (SPSObject)dbRecord.Adapter.Source;
                
                // The initiator is used when the record type inherits task ownership and the
                // initiator is set; otherwise the current interactive user owns the record.
                var initiatorId =
                    ActivityHelper.IsTaskOwnershipInherited(source.TypeID) &&
                    dbRecord.ActivityBase.Initiator != Guid.Empty
                        ? dbRecord.ActivityBase.Initiator
                        : SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;
                
                if (oldRecord == null || GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.InheritTaskOwnershipFromInitiator)
                {
                    ActivityHelper.SetOwnership(
                        (SPSObject)dbRecord.Adapter.Source,
                        initiatorId);
                }
            }
        }

        /// <summary>
        /// Three tests in order: the dialog id equals EndUserCreateDialogId, the context
        /// application id equals the portal id, or the widget is a content widget dialog whose
        /// Applications string equals the portal id. All comparisons are exact string matches.
        /// </summary>
        protected bool IsReportDialog(DialogActionContext dialogContext)
        {
            var portalApplication = this.PortalApplication.ToString();

            return dialogContext.DialogId == this.EndUserCreateDialogId ||
                   dialogContext.Context.TryGetValue("mx-application-id", out var value) && value != null && value.ToString() == portalApplication ||
                   dialogContext.Data is ContentWidgetDialog contentWidget &&
                   !string.IsNullOrEmpty(contentWidget.Applications) &&
                   contentWidget.Applications == portalApplication;
        }

        /// <summary>
        /// Either the fixed dialog id, compared without regard to case, or a portal application id
        /// in the context marks an end-user preview.
        /// </summary>
        protected bool IsTicketForEndUserPreview(DialogActionContext dialogContext)
        {
            var portalApplication = this.PortalApplication.ToString();

            return
                // preview of machine (VisiblePortalServiceAssetObject) dialog id
                string.Equals(dialogContext.DialogId.ToString(), "4E400C3A-D6DA-C8C2-8ED1-08D45BEB9890", StringComparison.OrdinalIgnoreCase) ||
                   // preview of ticket in my tickets
                   dialogContext.Context.TryGetValue("mx-application-id", out var value) && value != null && value.ToString() == portalApplication;
        }

        /// <summary>
        /// Same as the portal application test in IsTicketForEndUserPreview, without the dialog id
        /// check.
        /// </summary>
        protected bool IsTicketForEndUser(DialogActionContext dialogContext)
        {
            var portalApplication = this.PortalApplication.ToString();

            return dialogContext.Context.TryGetValue("mx-application-id", out var value) && value != null && value.ToString() == portalApplication;
        }

        /// <summary>
        /// Returns an empty list unless the context is a dialog whose parameters hold fromTicket =
        /// "true"; then it returns the ids from selectedObjects.
        /// </summary>
        protected List<Guid> GetTicketList(BehaviorActionContext context)
        {
            var ticketList = new List<Guid>();

            if (context is DialogActionContext dialogContext)
            {
                var param = dialogContext.ParseParameters();
                if (!param.TryGetValue("fromTicket", out var fromTicket) || fromTicket != "true")
                {
                    return ticketList;
                }

                ticketList = dialogContext.GetParameterArrayValue("selectedObjects").ToList();
            }

            return ticketList;
        }

        /// <summary>
        /// Fills tickets from tickets
        /// </summary>
        protected void FillFromTicket(ActivityBaseRecord dbRecord, BehaviorActionContext context, FillInfo fillInfo)
        {
            // Check passed context
            if (context is DialogActionContext dialogContext)
            {
                // Parameters are parsed here and again inside GetTicketList.
                var param = dialogContext.ParseParameters();

                //If we find the incoming parameter fromTicket, we are using ticket service and dialogContext
                if (param.TryGetValue("fromTicket", out var fromTicket) && fromTicket == "true")
                {
                    //Get tickets
                    var ticketList = this.GetTicketList(context);

                    // Nothing is filled when no tickets are selected.
                    if (ticketList != null && ticketList.Count > 0)
                    {
                        //Get single incident
                        var fillSource = ticketList.Count == 1;
                        // All selected tickets give ID, initiator, service and asset. When exactly
                        // one ticket is selected, its subject, description, urgency and impact are
                        // also read so they can be copied; with two or more, only relations are
                        // added.
                        var primaryKeys = "\r\n\t\t\t\t\t\t\t\t\tID AS ID,\r\n\t\t\t\t\t\t\t\t\tInitiator AS Initiator,\r\n\t\t\t\t\t\t\t\t\tService AS Service,\r\n\t\t\t\t\t\t\t\t\tT(SpsActivityClassIncident).Asset.T(SPSCommonClassBase).ID As Asset";

                        if (fillSource)
                        {
                            primaryKeys += ", Subject AS Subject, DescriptionHTML AS Description, Urgency AS Urgency, Impact As Impact";
                        }

                        //Set conditions
                        var condition = Valnonex.Common.AsqlHelper.BuildInCondition("[Expression-ObjectID]", ticketList);
                        //Get ticket data
                        var dataTable = DbProvider.GetData("SPSActivityClassBase", primaryKeys, condition);
                        
                        // These lists collect ids from the selected tickets for the Related
                        // component; users and assets are kept distinct.
                        var usersFilter = new List<Guid>();
                        var configurationItemsFilter = new List<Guid>();
                        var servicesFilter = new List<Guid>();
                        var attachmentsFilter = new List<Guid>();

                        // Each selected ticket is linked and contributes to the filters; the field
                        // copy further down runs only in single-ticket mode.
                        for (int rows = 0; rows < dataTable.Rows.Count; rows++)
                        {
                            var incidentRow = dataTable.Rows[rows];
                            var id = incidentRow.Field<Guid>("ID");

                            // Each selected ticket becomes a child or a parent of this record,
                            // depending on fillInfo.
                            if (fillInfo.ChildActivities)
                            {
                                dbRecord.ActivityBase.AddRelation("ChildActivities", id);
                            }

                            if (fillInfo.ParentActivities)
                            {
                                dbRecord.ActivityBase.AddRelation("ParentActivities", id);
                            }

                            if (fillInfo.Services)
                            {
                                // Empty service ids are skipped and not added to the filter.
                                var serviceId = ConvertHelper.ParseGuid(incidentRow["Service"], Guid.Empty);

                                if (serviceId != Guid.Empty)
                                {
                                    servicesFilter.Add(serviceId);
                                }
                            }

                            if (fillInfo.AttachedUsers)
                            {
                                var tmpInitiator = incidentRow["Initiator"];
                                // Only real Guid values are taken, so DBNull initiators and assets
                                // are left out.
                                if (tmpInitiator is Guid initiatorId && !usersFilter.Contains(initiatorId))
                                {
                                    usersFilter.Add(initiatorId);
                                }
                            }

                            if (fillInfo.Assets)
                            {
                                var tmpAsset = incidentRow["Asset"];
                                if (tmpAsset is Guid asset && !configurationItemsFilter.Contains(asset))
                                {
                                    configurationItemsFilter.Add(asset);
                                }
                            }

                            // With several selected tickets, copying fields would let the last row
                            // win, so the field copy is skipped.
                            if (!fillSource)
                            {
                                continue;
                            }

                            if (fillInfo.Subject)
                            {
                                dbRecord.ActivityBase.Subject = incidentRow.Field<string>("Subject");
                            }

                            if (fillInfo.Description)
                            {
                                dbRecord.ActivityBase.Description = incidentRow.Field<string>("Description");
                            }

                            if (fillInfo.Initiator)
                            {
                                // A null initiator in the source becomes Guid.Empty.
                                dbRecord.ActivityBase.Initiator = incidentRow.Field<Guid?>("Initiator") ?? Guid.Empty;
                            }

                            if (fillInfo.Impact)
                            {
                                dbRecord.ActivityBase.Impact = incidentRow.Field<int>("Impact");
                            }

                            if (fillInfo.Urgency)
                            {
                                dbRecord.ActivityBase.Urgency = incidentRow.Field<int>("Urgency");
                            }
                        }

                        // An empty list is passed, so no related activities are filtered out.
                        var reltedActivitesFilter = new List<Guid>();

                        //Add tickets to ticket relations
                        this.Related.AddTicketRelatedActivities(dbRecord, fillInfo.ChildActivities, fillInfo.ParentActivities, condition, reltedActivitesFilter);

                        // The condition matches the selected tickets' own SPSCommonClassBase rows,
                        // so the ticket ids themselves are added as configuration items.
                        if (fillInfo.ConfigurationItems)
                        {
                            //Get configuration items from tickets
                            var configurationResult = DbProvider.GetData("SPSCommonClassBase", "ID AS ID", condition);
                            var configurationList = from DataRow row in configurationResult.Rows select row.Field<Guid>("ID");

                            //Add configuration items to ticket relations
                            foreach (var added in configurationList)
                            {
                                dbRecord.ActivityBase.AddRelation("ConfigurationItems", added);
                            }
                        }

                        // The attachment files of each selected ticket are copied into this
                        // record's storage folder, found through its TypeID.
                        if (fillInfo.Attachments)
                        {
                            var typeId = dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID");
                            CopyIncidentAttachments(ticketList, dbRecord.Id, typeId);
                        }

                        // Adds users related to the selected tickets, with the collected
                        // initiators passed as the filter.
                        if (fillInfo.AttachedUsers)
                        {
                            // Add users to ticket relations
                            this.Related.AddTicketRelatedUsers(dbRecord, condition, usersFilter);
                        }

                        if (fillInfo.Assets)
                        {
                            // Add Assets to ticket relations
                            this.Related.AddTicketRelatedConfigurationItems(dbRecord, condition, configurationItemsFilter);
                        }

                        if (fillInfo.Services)
                        {
                            // Add services to ticket relations
                            this.Related.AddTicketRelatedServices(dbRecord, condition, servicesFilter);
                        }

                        // These registrations run after all relations were added, so the dialog's
                        // initial data includes every related id.
                        if (fillInfo.ChildActivities)
                        {
                            dbRecord.AddInitialMultiRelation(
                                dbRecord.ActivityBase,
                                "ChildActivities");
                        }

                        if (fillInfo.ParentActivities)
                        {
                            dbRecord.AddInitialMultiRelation(
                                dbRecord.ActivityBase,
                                "ParentActivities");
                        }

                        // ConfigurationItems is registered once when either assets or
                        // configuration items were filled, since both write to that relation.
                        if (fillInfo.Assets || fillInfo.ConfigurationItems)
                        {
                            dbRecord.AddInitialMultiRelation(
                                dbRecord.ActivityBase,
                                "ConfigurationItems");
                        }

                        if (fillInfo.AttachedUsers)
                        {
                            dbRecord.AddInitialMultiRelation(
                                dbRecord.ActivityBase,
                                "AttachedUsers");
                        }

                        if (fillInfo.Services)
                        {
                            dbRecord.AddInitialMultiRelation(
                                dbRecord.ActivityBase,
                                "Services");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works out each source ticket's own type to find its folder, then copies all sources into
        /// the target folder in one call; an empty or null id list does nothing.
        /// </summary>
        private static void CopyIncidentAttachments(IReadOnlyCollection<Guid> incidentIds, Guid objectId, Guid typeId)
        {
            if (incidentIds == null || incidentIds.Count == 0)
            {
                return;
            }

            var targetFolderName = StorageService.GetFolderName(typeId, objectId);

            var sources = incidentIds.Select(id =>
            {
                var incidentTypeId = DataHelper.GetTypeId(id);
                var folderName = StorageService.GetFolderName(incidentTypeId, id);
                return new CopyAttachmentSource(folderName);
            }).ToArray();

            var storage = new StorageService();

            storage.CopyAttachments(targetFolderName, sources);
        }

        /// <summary>
        /// Lists the files stored in this record's folder and, when there are any, adds one
        /// attachment journal entry of type 63 from the current user, visible in the portal for
        /// report dialogs.
        /// </summary>
        protected void CreateAddedFilesJournalEntry(T dbRecord, DialogActionContext dialogContext)
        {
            var journalService = Resolver.Get<IJournalService>();

            var typeId = dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID");
            var addedFiles = GetFileAttachments(dbRecord.Id, typeId);

            // sometimes (maybe very seldom) it can happen that you have entries in the filestorage, but the attachments are not added to journal entry. This could occur when the cosmos db time out. 
            // In this case we should create a new journal entry if there are entries in the file storage table
            if (addedFiles.Count <= 0)
            {
                return;
            }

            // SkipRaiseCoRuEvent is set on the entry info.
            var journalEntryInfo = new AddJournalEntryInfo
            {
                ObjectId = dbRecord.Id,
                Comments = "",
                Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                EntryType = 63,
                TypeId = typeId,
                Parameters = new JournalEntryParameterBase[]
                {
                    new JournalEntryAttachmentParameter("attachments", addedFiles.ToArray()),
                },
                SkipRaiseCoRuEvent = true
            };

            if (IsReportDialog(dialogContext))
            {
                journalEntryInfo.VisibleInPortal = true;
            }

            journalService.AddJournalEntry(journalEntryInfo);
        }

        /// <summary>
        /// Adds the creation journal entry, with the description as its text and the recipient role
        /// as a parameter; the entry type depends on the entity and on whether the dialog is a
        /// portal report dialog.
        /// </summary>
        protected void CreateAddedJournalEntry(T dbRecord, DialogActionContext dialogContext)
        {
            var journalService = Resolver.Get<IJournalService>();

            var typeId = dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID");
            var fromPortal = this.IsReportDialog(dialogContext);

            var journalEntryInfo = new AddJournalEntryInfo
            {
                ObjectId = dbRecord.Id,
                Comments = dbRecord.ActivityBase.Description,
                Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                EntryType = (int)GetEntryType(dbRecord.EntityName, fromPortal),
                TypeId = typeId,
                Parameters = new JournalEntryParameterBase[]
                {
                    new JournalEntryDataObjectParameter("role", SVMConst.SPSScRoleClassBaseId, dbRecord.ActivityBase.RecipientRole)
                },
                SkipRaiseCoRuEvent = true
            };

            if (fromPortal)
            {
                journalEntryInfo.VisibleInPortal = true;
            }

            journalService.AddJournalEntry(journalEntryInfo);
        }

        /// <summary>
        /// SLA escalation points are always considered. OLA points are considered only when
        /// setOlaPoints is true and an OLA start date exists; an old record of null means the
        /// ticket is new.
        /// </summary>
        protected static void SetEscalationPoints(T dbRecord, T oldRecord, bool setOlaPoints = false, TicketType? ticketType = null)
        {
            var activityBase = dbRecord.ActivityBase;

            // Set escalation points using sla
            SetEscalationPoints(
                new Escalation.SlaEscalation(dbRecord),
                oldRecord == null ? null : new Escalation.SlaEscalation(oldRecord),
                dbRecord,
                oldRecord,
                ticketType,
                dbRecord.EntityName);
            
            if (setOlaPoints && activityBase.OlaStartDate.HasValue)
            {
                // Set escalation points using ola
                SetEscalationPoints(
                    new Escalation.OlaEscalation(dbRecord),
                    oldRecord == null ? null : new Escalation.OlaEscalation(oldRecord),
                    dbRecord,
                    oldRecord,
                    ticketType,
                    dbRecord.EntityName);
            }
        }

        /// <summary>
        /// Recalculates only when a start date exists and the ticket is new, the priority changed,
        /// or the contract changed to a non-empty one. Example: an existing ticket with the same
        /// SLA and priority 2 changed to 3 is recalculated. An empty contract still runs the
        /// calculation, but no time is set.
        /// </summary>
        private static void SetEscalationPoints(Escalation.IEscalation escalation, Escalation.IEscalation oldEscalation,
            T dbRecord, T oldRecord, TicketType? ticketType = null, string entityName = null)
        {
            var escalationContractId = escalation.GetEscalationContractID() ?? Guid.Empty;
            var oldEscalationContractId = oldEscalation?.GetEscalationContractID() ?? Guid.Empty;
            var priority = dbRecord.ActivityBase.Priority;
            var oldPriority = oldRecord?.ActivityBase.Priority ?? 0;
            if (escalation.GetStartDate() is { } startDate &&
                (escalationContractId != Guid.Empty &&
                oldEscalationContractId != escalationContractId ||
                 oldPriority != priority || oldRecord == null))
            {
                // An explicit ticket type takes precedence; otherwise the service level ticket
                // type is derived from the entity name.
                var ticketTypeLevel = ticketType.HasValue ?
                    talnerex.ServiceManager.BizLogic.Components.ServiceLevelAgreement.ConvertTicketTypeToServiceTicketsType(ticketType.Value)
                    : talnerex.ServiceManager.BizLogic.Components.ServiceLevelAgreement.GetServiceLevelTicketTypeByTypeName(entityName);

                var data = talnerex.ServiceManager.BizLogic.Components.ServiceLevelAgreement.CalculateEscalationPoints(
                    escalationContractId,
                    priority,
                    ticketTypeLevel,
                    startDate,
                    escalation.GetPausingPeriods());

                if (escalationContractId != Guid.Empty)
                {
                    // A computed reaction point is used as is. Without one, the zero-value flag
                    // sets the reaction time to now, and if neither applies the reaction time is
                    // left unchanged.
                    if (data.ReactionPoint.HasValue)
                    {
                        escalation.SetReactionTime(data.ReactionPoint.Value);
                    }
                    else if (data.ReactionPointZeroValue)
                    {
                        escalation.SetReactionTime(DateTime.UtcNow);
                    }

                    // Solution time follows the same rule: computed point, else now when the
                    // zero-value flag is set, else unchanged.
                    if (data.SolutionPoint.HasValue)
                    {
                        escalation.SetSolutionTime(data.SolutionPoint.Value);
                    }
                    else if (data.SolutionPointZeroValue)
                    {
                        escalation.SetSolutionTime(DateTime.UtcNow);
                    }
                }
            }
        }

        /// <summary>
        /// Portal report dialogs always get the publish action whatever the entity. Otherwise task,
        /// problem and change entities map to their created actions, and every other entity counts
        /// as an incident.
        /// </summary>
        private static talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction GetEntryType(string entityType, bool іsReportDialog)
        {
            if (іsReportDialog)
            {
                return talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction.ES_ESA_Publish;
            }

            return entityType switch
            {
                "SPSActivityTypeBase" => talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction.TaskCreated,
                "SPSActivityTypeGroupTicket" => talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction.ProblemCreated,
                "SVMChangeRequestType" => talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction.ChangeCreated,
                _ => talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction.IncidentCreated
            };
        }

        /// <summary>
        /// Returns the file ids stored in the record's folder; an empty folder gives an empty list.
        /// </summary>
        private static List<Guid> GetFileAttachments(Guid objectId, Guid typeId)
        {
            var storage = new StorageService();
            var folderName = talnerex.SPS.DatabaseFileStorage.StorageService.GetFolderName(typeId, objectId);
            var files = storage.ListFiles(folderName);
            return files.Select(f => f.FileGuid).ToList();
        }

        /// <summary>
        /// Does not compare the values itself; OnModified calls it only after finding a change. Old
        /// and new pickup values are stored as named parameters of the pickup class.
        /// </summary>
        protected void AddJournalEntryPickupIfChanged(Guid objectId, int entryType, string pickupClassName, int oldValue, int newValue, int? creationType = default)
        {
            var journalEntry = new AddJournalEntryInfo
            {
                ObjectId = objectId,
                Creator = UserProfile.UserId,
                EntryType = entryType,
                Parameters = new JournalEntryParameterBase[]
                {
                    new JournalEntryPickupValueParameter("old", pickupClassName, oldValue),
                    new JournalEntryPickupValueParameter("new", pickupClassName, newValue),
                },
                CreationType = creationType
            };

            JournalService.AddJournalEntry(journalEntry);
        }

        /// <summary>
        /// Same as the pickup variant but for references. The old and new Guids are stored as data
        /// object parameters of the given class, from the current user.
        /// </summary>
        protected void AddJournalEntryIfChanged(Guid objectId, int entryType, string className, Guid oldValue, Guid newValue, int? creationType = default)
        {
            var journalEntry = new AddJournalEntryInfo
            {
                ObjectId = objectId,
                Creator = UserProfile.UserId,
                EntryType = entryType,
                Parameters = new JournalEntryParameterBase[]
                {
                    new JournalEntryDataObjectParameter("old", className, oldValue),
                    new JournalEntryDataObjectParameter("new", className, newValue),
                },
                CreationType = creationType
            };

            JournalService.AddJournalEntry(journalEntry);
        }
    }
}
