/*
 * Applies ticket rules at the get, create, add, added and save steps of an activity record,
 * calling the base behavior first at each step. Saving parses the dialog's raw JSON and validates
 * the mandatory fields. It then resets OLA timing, derives priority, SLA and escalation points,
 * and fills or updates the SPS object behind the record. Creating stamps the subclass category and
 * can prefill the record from a quick call template or a service booking read through DbProvider.
 * Cost center, location and OU values sent by the dialog are captured at the start of saving and
 * written back at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.ServiceManagement;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.ServiceManager.BizLogic.Entities;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.Persistence.Contracts;
using Valnonex.Common;
using Newtonsoft.Json.Linq;
using talnerex.ServiceManager.BizLogic.Services;
using talnerex.ServiceManager.Common;
using talnerex.SPS.Config;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    /// <summary>
    /// T must be a TicketRecord, so the ActivityBase, ActivityIncident and CommonBase fragments
    /// used throughout are always available; each subclass fixes the two abstract values below.
    /// </summary>
    public abstract class TicketBaseEntityBehavior<T>: ActivityBaseEntityBehavior<T> where T : TicketRecord

    {
        /// <summary>
        /// Used only as the ticket type in the SLA query of SetSla; OnSaving passes a type read
        /// from the dialog to SetEscalationPoints instead.
        /// </summary>
        protected abstract TicketType TicketType { get; }
        /// <summary>
        /// Stamped on every record in OnCreating; a quick call template with a non-null category
        /// then replaces it.
        /// </summary>
        protected abstract Guid Category { get; }

        protected TicketBaseEntityBehavior(IDependencyResolver resolver) : base(resolver)
        {
        }

        public override void AfterGetting(MinimalEntity minimalEntity, BehaviorActionContext context)
        {
            base.AfterGetting(minimalEntity, context);
            var dialogContext = context as DialogActionContext;
            // Only self-service portal dialogs whose ticket passes IsTicketForEndUserPreview get
            // the extra flag; other contexts keep the base result unchanged.
            if (dialogContext != null && dialogContext.Context != null && dialogContext.WidgetType == ContentWidgetType.SelfServicePortal && IsTicketForEndUserPreview(dialogContext))
            {
                var initialProperties = minimalEntity.InitialProperties;
                IDictionary<string, object> configuration;
                object config;
                // An existing Configuration entry that is not a string-keyed dictionary is cast to
                // null and then replaced below with a new empty dictionary under the same key.
                if (initialProperties.TryGetValue("Configuration", out config))
                {
                    configuration = config as IDictionary<string, object> ?? null;
                }
                else
                {
                    configuration = null;
                }

                if (configuration == null)
                {
                    configuration = new Dictionary<string, object>();
                    initialProperties["Configuration"] = configuration;
                }
                // ShowRating is the inverse of the global DisableIncidentRating switch;
                // IDictionary.Add throws ArgumentException if the configuration already holds a
                // ShowRating key.
                configuration.Add("ShowRating", !GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DisableIncidentRating);
            }
        }

        public override void OnSaving(T dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);
            // Read-only activities skip every ticket rule below; only the base save logic runs for
            // them.
            if (ActivityBehaviour.AcitivityIsReadOnly(dbRecord))
                return;

            // A null here means the dialog did not send that field, so the final restore step
            // leaves the record's value alone.
            Guid? costCenter = null;
            Guid? location = null;
            Guid? ou = null;
            // Stays UserRequest when the context is not a dialog, since the dialog parsing below
            // is then skipped.
            TicketType ticketType = TicketType.UserRequest;
            var dialogContext = context as DialogActionContext;
            if (dialogContext != null)
            {
                var parsedContext = JObject.Parse(dialogContext.RawData);
                var spsCommonClassBase = parsedContext["SPSCommonClassBase"];
                if (spsCommonClassBase != null)
                {
                    var costCenterToken = spsCommonClassBase["CostCenter"];
                    var locationToken = spsCommonClassBase["Location"];
                    var ouToken = spsCommonClassBase["OU"];
                    // Only a JSON string counts as sent; for example a JSON null CostCenter leaves
                    // costCenter null, so the value is not written back at the end.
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

                // Parses the same RawData a second time to read
                // InitialData.Configuration.TicketType.
                ticketType = GetTicketTypeFromDialogContext(dialogContext);

                var activityToken = parsedContext["SPSActivityClassBase"];
                var olaToken = activityToken?["OLA"];

                // A missing or non-string OLA in the dialog clears all OLA timing, but the OLA id
                // itself is left as is here.
                if (olaToken == null || olaToken.Type != JTokenType.String)
                {
                    dbRecord.ActivityBase.OlaStartDate = null;
                    dbRecord.ActivityBase.OlaPausedMinutes = 0;
                    dbRecord.ActivityBase.OlaReactionPoint = null;
                    dbRecord.ActivityBase.OlaSolutionPoint = null;
                }
            }
            // Throws before the incident data is filled, although the OLA timing changes above
            // have already been applied to dbRecord.
            Validate(dbRecord.ActivityBase);
            var incidentComp = new ActivityIncident(dbRecord.Id);
            // The hard cast throws InvalidCastException if the adapter source is not an SPSObject.
            var entity = (SPSObject)dbRecord.Adapter.Source;
            var oldRecord = context.OldValue as T;

            // DateTime.MinValue marks a creation date that was never set, so the record gets the
            // current UTC time.
            if (dbRecord.ActivityBase.CreatedDate == DateTime.MinValue)
                dbRecord.ActivityBase.CreatedDate = DateTime.UtcNow;

            // For example, an old OLA of empty and a new OLA X restart the OLA clock now with zero
            // paused minutes, while an unchanged OLA keeps its timing.
            var oldOla = oldRecord?.ActivityBase.OLA ?? Guid.Empty;
            if (dbRecord.ActivityBase.OLA != Guid.Empty && oldOla != dbRecord.ActivityBase.OLA)
            {
                dbRecord.ActivityBase.OlaStartDate = DateTime.UtcNow;
                dbRecord.ActivityBase.OlaPausedMinutes = 0;
            }

            // Priority is set before the SLA because SetSla sends Priority to the SLA lookup, and
            // escalation points are computed after both.
            SetPriority(dbRecord);
            SetSla(dbRecord, oldRecord);
            SetEscalationPoints(dbRecord, oldRecord, true, ticketType);

            // New records are filled with category, template and OLA data, while saved records are
            // only updated with SLA, OLA, responsible role, user, state and queue profile.
            if (dbRecord.IsTransient())
            {
                var info = new IncidentInfo
                {
                    Category = dbRecord.ActivityBase.Category,
                    Template = dbRecord.ActivityIncident.QuickCall,
                    SLA = dbRecord.ActivityBase.SLA,
                    OLA = dbRecord.ActivityBase.OLA ?? Guid.Empty,
                    User = dbRecord.ActivityBase.Initiator,
                    State = dbRecord.CommonBase.Status,
                    QueueProfile = dbRecord.ActivityBase.QueueProfile
                };

                incidentComp.FillCommonProperties(info, entity);
                ActivityTicketCommon.FillSPSActivityClassIncident(info, UserProfile.UserId, entity);
                ActivityCommon.AddRelatedAssetsServices(entity);
            }
            else
            {
                var info = new TicketBaseInfo
                {
                    SLA = dbRecord.ActivityBase.SLA,
                    OLA = dbRecord.ActivityBase.OLA,
                    ResponsibleRole = dbRecord.ActivityBase.RecipientRole,
                    User = dbRecord.ActivityBase.Initiator,
                    State = dbRecord.CommonBase.Status,
                    QueueProfile = dbRecord.ActivityBase.QueueProfile
                };
                incidentComp.UpdateCommonProperties(info, entity);
                ActivityCommon.AddRelatedAssetsServices(entity);
            }

            // The role, recipient and resubmission flag are each derived from both the new and the
            // old record, and the new role is read back right after for the OLA reset check.
            dbRecord.ActivityBase.RecipientRole = ActivityBehaviour.GetRecipientRole<T>(entity.TypeID, dbRecord, oldRecord);
            dbRecord.ActivityBase.Recipient = ActivityBehaviour.GetRecipient(dbRecord, oldRecord);
            dbRecord.ActivityBase.ResubmissionDateNotified = ActivityBehaviour.GetResubmissionDateNotified(dbRecord, oldRecord);
            var newRole = dbRecord.ActivityBase.RecipientRole;
            // Runs after the recipient role has been recalculated, so a role change drops the OLA
            // and all its timing even if it was just set above. On a new ticket there is no old
            // role, so the OLA is kept.
            if (oldRecord != null && newRole != oldRecord.ActivityBase.RecipientRole)
            {
                dbRecord.ActivityBase.OLA = null;
                dbRecord.ActivityBase.OlaStartDate = null;
                dbRecord.ActivityBase.OlaPausedMinutes = 0;
                dbRecord.ActivityBase.OlaReactionPoint = null;
                dbRecord.ActivityBase.OlaSolutionPoint = null;
            }

            // Writes the captured dialog values back, undoing any change the steps above made to
            // these three fields.
            var commonFragment = dbRecord.CommonBase;
            if (costCenter.HasValue)
            {
                commonFragment.CostCenter = costCenter.Value;
            }

            if (location.HasValue)
            {
                commonFragment.Location = location.Value;
            }

            if (ou.HasValue)
            {
                commonFragment.OU = ou.Value;
            }
        }

        protected TicketType GetTicketTypeFromDialogContext(DialogActionContext dialogContext)
        {
            // Returns UserRequest when there is no dialog, and otherwise passes UserRequest as the
            // fallback to ConvertHelper.ParseInt; for example a configuration TicketType of 2
            // gives (TicketType)2.
            return (TicketType) (dialogContext == null ? (int) TicketType.UserRequest : ConvertHelper.ParseInt(JObject.Parse(dialogContext.RawData)["InitialData"]?["Configuration"]?["TicketType"], (int) TicketType.UserRequest));
        }
        
        public override void OnCreating(T dbRecord, BehaviorActionContext context)
        {
            base.OnCreating(dbRecord, context);

            // Set before any prefill, so FillFromQuickCall can still replace it with the
            // template's category.
            dbRecord.ActivityBase.Category = Category;

            var dialogContext = context as DialogActionContext;
            if (dialogContext != null)
            {
                // Report dialogs set the current user as initiator and that user's default
                // computer as asset, or Guid.Empty when the user has none.
                if (IsReportDialog(dialogContext))
                {
                    dbRecord.ActivityBase.Initiator = UserProfile.UserId;
                    dbRecord.ActivityIncident.Asset = ActivityHelper.GetUserDefaultComputer(UserProfile.UserId)?.Id ?? Guid.Empty;
                }
                else
                {
                    var parameters = dialogContext.ParseParameters();
                    // Other dialogs prefill only when selectedObjects is present; the quick call
                    // flag is checked before the booking flag, and each needs the exact string
                    // "true".
                    if (parameters.ContainsKey("selectedObjects"))
                    {
                        if (parameters.ContainsKey("fromQuickCall") && parameters["fromQuickCall"] == "true")
                        {
                            // Only the first selected object is used as the template id.
                            FillFromQuickCall(dbRecord, dialogContext.GetParameterArrayValue("selectedObjects")[0]);
                        }
                        else if (parameters.ContainsKey("fromBooking") && parameters["fromBooking"] == "true")
                        {
                            FillFromBooking(dbRecord, dialogContext.GetParameterArrayValue("selectedObjects")[0]);
                        }
                    }
                }
            }
        }

        protected void FillFromQuickCall(T dbRecord, Guid quickCallId)
        {
            // Template fields are aliased to plain column names so the row can be read by the same
            // names below.
            const string columns = @"ID,
T(SPSActivityTemplateClassBase).Description as Description,
T(SPSActivityTemplateClassBase).DescriptionHTML as DescriptionHTML,
T(SPSActivityTemplateClassBase).Summary as Summary,
T(SPSActivityTemplateClassBase).Category as Category,
Impact,
Urgency,
EntryBy,
T(SPSActivityTemplateClassBase).RecipientRole as RecipientRole,
T(SPSActivityTemplateClassBase).ErrorType as ErrorType,
T(SPSActivityTemplateClassBase).SLA as SLA,
T(SPSActivityTemplateClassBase).Recipient as Recipient,
T(SPSActivityTemplateClassBase).NotifyResponsible as NotifyResponsible";

            // An id that matches no quick call returns early and leaves the record untouched.
            var rows = DbProvider.GetData("SPSQuickCallClassBase", columns, $"[Expression-ObjectID] = '{quickCallId}'").Rows;
            if (rows.Count == 0)
            {
                return;
            }
            var row = rows[0];           
            // The template id is kept on the record as the quick call link, and Summary becomes
            // the subject.
            dbRecord.ActivityIncident.QuickCall = row.Field<Guid>("ID");
            dbRecord.ActivityBase.Subject = row.Field<string>("Summary");
            var description = row.Field<string>("Description");
            var descriptionHtml = row.Field<string>("DescriptionHTML");
            // The HTML description wins unless it is null or whitespace; for example an HTML value
            // of spaces falls back to the plain text description.
            dbRecord.ActivityBase.Description = string.IsNullOrWhiteSpace(descriptionHtml) ? description : descriptionHtml;

            ActivityBaseFragment activityBase = dbRecord.ActivityBase;
            ActivityIncidentFragment activityIncident = dbRecord.ActivityIncident;

            // The optional columns go through TryGetValue, so a DBNull column keeps the record's
            // current value instead of overwriting it with a default.
            Guid guidResult;
            if (TryGetValue(row, "Category", out guidResult))
            {
                activityBase.Category = guidResult;
            }

            if (TryGetValue(row, "RecipientRole", out guidResult))
            {
                activityBase.RecipientRole = guidResult;
            }

            if (TryGetValue(row, "Recipient", out guidResult))
            {
                activityBase.Recipient = guidResult;
            }

            if (TryGetValue(row, "SLA", out guidResult))
            {
                activityBase.SLA = guidResult;
            }

            int intResult;
            if (TryGetValue(row, "Impact", out intResult))
            {
                activityBase.Impact = intResult;
            }

            if (TryGetValue(row, "Urgency", out intResult))
            {
                activityBase.Urgency = intResult;
            }

            if (TryGetValue(row, "EntryBy", out intResult))
            {
                activityIncident.EntryBy = intResult;
            }

            if (TryGetValue(row, "ErrorType", out intResult))
            {
                activityBase.ErrorType = intResult;
            }

            // The stored integer maps to a flag where only 1 means true; for example 2 gives
            // false, and DBNull leaves the flag unchanged.
            if (TryGetValue(row, "NotifyResponsible", out intResult))
            {
                activityBase.NotifyResponsible = intResult == 1;
            }
        }

        protected void FillFromBooking(T dbRecord, Guid bookingId)
        {
            // Consumer becomes the initiator and Service the service; Field<Guid> on those two
            // throws if the column is DBNull, while a DBNull Target is skipped.
            var rows = DbProvider.GetData("SVCServiceBookingClassBase", @"ID,
Consumer as Consumer,
Service as Service,
Target as Target", $"[Expression-ObjectID] = '{bookingId}'").Rows;
            // An unknown booking id yields no rows and leaves the record as it is.
            if (rows.Count > 0)
            {
                var row = rows[0];

                dbRecord.ActivityBase.Initiator = row.Field<Guid>("Consumer");
                dbRecord.ActivityBase.Service = row.Field<Guid>("Service");

                Guid guidResult;
                if (TryGetValue(row, "Target", out guidResult))
                {
                    dbRecord.ActivityIncident.Asset = guidResult;
                }
            }
        }

        public override void OnAdding(T dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);
            var dialogContext = context as DialogActionContext;
            // Report dialogs default the initiator to the current user and copy that user's phone
            // into the callback field when user details are found.
            if (dialogContext != null && IsReportDialog(dialogContext))
            {
                if (dbRecord.ActivityBase.Initiator == Guid.Empty)
                {
                    dbRecord.ActivityBase.Initiator = UserProfile.UserId;
                }
                var user = ActivityHelper.GetUserDetails(dbRecord.ActivityBase.Initiator);
                if (user != null)
                {
                    dbRecord.ActivityIncident.Callback = user.Phone;
                }
            }
            // Any status that is not a defined ActivityState value, such as an out-of-range
            // integer, is reset to New.
            if (!Enum.IsDefined(typeof(ActivityState), dbRecord.CommonBase.Status))
            {
                dbRecord.CommonBase.Status = (int)ActivityState.New;
            }
        }

        public override void OnAdded(T dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
            var dialogContext = context as DialogActionContext;
            if (dialogContext != null)
            {
                // Every dialog add writes an added journal entry, and report dialogs also journal
                // their attached files.
                CreateAddedJournalEntry(dbRecord, dialogContext);
                if (IsReportDialog(dialogContext))
                {
                    CreateAddedFilesJournalEntry(dbRecord, dialogContext);
                }

                // Auto-accepting runs only for new, unassigned tickets from non-report dialogs,
                // and only when the global EnableAutoAccepting switch is on.
                if (dbRecord.CommonBase.Status == (int)ActivityState.New &&
                    GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.EnableAutoAccepting &&
                    dbRecord.ActivityBase.Recipient == Guid.Empty && !IsReportDialog(dialogContext))
                {
                    // The record's TypeID and id are sent as single-item arrays to
                    // CommonActivityService.AcceptActivities.
                    var typeID = dbRecord.CommonBase.Adapter.GetValue<Guid>("TypeID");
                    var service = new CommonActivityService();
                    service.AcceptActivities(new[] { typeID }, new[] { dbRecord.Id });
                }
            }
        }

        protected void SetSla(T dbRecord, ActivityBaseRecord oldRecord)
        {
            var oldSla = oldRecord?.ActivityBase.SLA ?? Guid.Empty;
            // The lookup runs only when both the old and the new SLA are empty, so an existing SLA
            // is never replaced and a cleared SLA stays empty.
            if (oldSla == Guid.Empty && dbRecord.ActivityBase.SLA == Guid.Empty)
            {
                var service = Resolver.Get<IActivityService>();

                var slaResult = service.GetSuitableSLAsForTicket(
                    new TicketInfoForSla
                    {
                        Asset = dbRecord.ActivityIncident.AssetAffected == Guid.Empty ? dbRecord.ActivityIncident.Asset : dbRecord.ActivityIncident.AssetAffected,
                        Category = dbRecord.ActivityBase.Category,
                        CreatedDate = DateTime.UtcNow,
                        Impact = dbRecord.ActivityBase.Impact,
                        Priority = dbRecord.ActivityBase.Priority,
                        Service = dbRecord.ActivityIncident.ServiceAffected == Guid.Empty ? dbRecord.ActivityBase.Service : dbRecord.ActivityIncident.ServiceAffected,
                        TicketType = TicketType,
                        Urgency = dbRecord.ActivityBase.Urgency,
                        User = dbRecord.ActivityBase.Initiator
                    }
                );

                // A null result leaves the SLA empty; otherwise the tightest matching SLA is
                // chosen.
                if (slaResult != null)
                {
                    dbRecord.ActivityBase.SLA = slaResult.TightestItem;
                }
            }
        }
        
        private static void Validate(ActivityBaseFragment activityBase)
        {
            // Checks run in the order subject, initiator, category, and only the first missing
            // field is reported.
            if (string.IsNullOrEmpty(activityBase.Subject))
            {
                throw new ServiceManagerException("Subject is mandatory", null);
            }

            if (activityBase.Initiator == Guid.Empty)
            {
                throw new ServiceManagerException("Initiator is mandatory", null);
            }

            if (activityBase.Category == Guid.Empty)
            {
                throw new ServiceManagerException("Category is mandatory", null);
            }
        }
        
        private static bool TryGetValue<TValue>(DataRow row, string columnName, out TValue value)
        {
            // DBNull returns false with the default value, so callers can skip the assignment.
            if (row.IsNull(columnName))
            {
                value = default(TValue);
                return false;
            }

            // Field<TValue> throws InvalidCastException when the column type does not match
            // TValue.
            value = row.Field<TValue>(columnName);
            return true;
        }
    }
}
