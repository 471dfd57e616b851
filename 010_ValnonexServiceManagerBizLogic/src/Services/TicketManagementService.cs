/*
 * Runs ticket operations on activity objects: creation, accept, take-over, read state, return,
 * forward, close, pause, reopen, time tracking, deadlines, recurrence and type lookup. Create
 * first builds a base ticket activity inside a transaction, then transmutes it to an incident or
 * service request and updates its category, SLA and priority. Most bulk operations check the id
 * array, resolve each object's type id through DataHelper, and hand the work to
 * CommonActivityService inside an SpsBizLogicSecurityContext. Service-desk settings are captured
 * in the constructor. Comments arriving as HTML or plain text are converted so both forms are
 * available.
 */
using System;
using System.Linq;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;
using Valnonex.Contracts.Platform.Journal;
using Data = Valnonex.Contracts.Platform.Data;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.Common.DataContracts;
using Valnonex.Common;
using Valnonex.Common.Html;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using Valnonex.WebApi.Contracts;
using talnerex.ServiceManager.BizLogic.Services;
using ScheduleType = talnerex.ServiceManager.Common.ScheduleType;
using DayOfWeek = System.DayOfWeek;
using Valnonex.Resources;
using System.Data;
using Newtonsoft.Json.Linq;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class TicketManagementService : ITicketManagementService
    {
        /// <summary>
        /// Type ids for which Forward refuses to proceed while any listed object has no Initiator;
        /// it is matched against the TypeId of the request, not of each object.
        /// </summary>
        private static readonly Guid[] _typesWithInitiator = new[]
                                                      {
                                                          SVMConst.TicketTypeId,
                                                          SVMConst.IncidentTypeId,
                                                          SVMConst.ServiceRequestTypeId
                                                      };

        private readonly IActivityService _activityService;
        private readonly ITicketService _ticketService;
        private readonly IIncidentService _incidentService;
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;
        private readonly IAutoTimeTrackingService _autoTimeTrackingService;

        private readonly IJournalService _journalService;
        /// <summary>
        /// Time-tracking settings captured at construction; TakeOver reads
        /// IdentifyResolutionsActivityType from it.
        /// </summary>
        private readonly ServiceDeskTimeTrackingConfigurationAttributes _attSettings;
        /// <summary>
        /// Service-desk settings captured at construction; TicketAndServiceRequestEnabled steers
        /// both Create and GetTicketEntityType.
        /// </summary>
        private readonly ServiceDeskConfigurationAttributes _sdSettings;
        /// <summary>
        /// Shared instance used only by Forward and Pause; the other operations create a fresh
        /// CommonActivityService per call.
        /// </summary>
        private readonly CommonActivityService _commonActivityService;

        /// <summary>
        /// These names are the source and target type names for Transmute and the strings
        /// GetTicketEntityType returns.
        /// </summary>
        private const string _ticketTypeName = "SPSActivityTypeTicket";
        private const string _incidentTypeName = "SPSActivityTypeIncident";
        private const string _serviceRequestTypeName = "SPSActivityTypeServiceRequest";

        public TicketManagementService(IDbProvider dbProvider, IAutoTimeTrackingService autoTimeTrackingService, IActivityService activityService, ITicketService ticketService, IIncidentService incidentService, IJournalService journalService, ISchemaService schemaService)
        {
            _dbProvider = dbProvider;
            _autoTimeTrackingService = autoTimeTrackingService;
            _activityService = activityService;
            _ticketService = ticketService;
            _incidentService = incidentService;
            _journalService = journalService;
            _schemaService = schemaService;
            _attSettings = GlobalConfigurationProvider.Instance.ServiceDeskTimeTrackingConfiguration;
            _sdSettings = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;
            _commonActivityService = new CommonActivityService();
        }

        /// <summary>
        /// Chooses between direct creation and the create-then-transmute path. Example: with the
        /// feature enabled, Incident takes the transmute path; with it disabled, ServiceRequest
        /// throws. Category comes from the queue profile, then the template, then the default
        /// setting.
        /// </summary>
        public Guid Create(TicketType ticketType, TicketCreateInfo info)
        {
            // && binds tighter than ||, so this reads (enabled && TaskTicket) || (!enabled &&
            // Incident); both cases create the activity directly with no SLA or category work.
            if (_sdSettings.TicketAndServiceRequestEnabled && ticketType == TicketType.TaskTicket || !_sdSettings.TicketAndServiceRequestEnabled && ticketType == TicketType.Incident)
            {
                return CreateCoRuActivity(ticketType, info);
            }

            // Reached only when the direct path did not apply: disabled with any type except
            // Incident, or enabled with anything other than Incident or ServiceRequest, such as
            // Task or Problem.
            if (!_sdSettings.TicketAndServiceRequestEnabled ||
                (ticketType != TicketType.Incident && ticketType != TicketType.ServiceRequest))
            {
                throw new ServiceManagerException(GetPageString("UnsupportedActivityType.Message", ticketType), null);
            }

            // The id is fixed before creation because the transaction call, Transmute and Update
            // all refer to this same object id.
            if (info.ObjectID == Guid.Empty)
            {
                info.ObjectID = SequentialGuid.NewSqlGuid();
            }

            var objectId = info.ObjectID;
            // Template and category are captured now; category may be replaced below by the queue
            // profile, the template or a default.
            var template = info.Template;
            var category = info.Category;

            // The object is always created as a TaskTicket first, whatever type was requested, so
            // the journal entry is stamped with the ticket type id.
            _dbProvider.RunInCoruTransaction(() => CreateCoRuActivity(TicketType.TaskTicket, info), objectId, true);

            // Changes the new object's type from the ticket type to the requested one; any type
            // other than ServiceRequest (here only Incident) maps to the incident name.
            _incidentService.Transmute(new TransmutationInfo
            {
                ObjectIds = new[] { objectId },
                SourceTypeName = _ticketTypeName,
                TargetTypeName = ticketType == TicketType.ServiceRequest ? _serviceRequestTypeName : _incidentTypeName,
                RaiseCoRuTypeInsertEvent = true,
                UpdateFavoriteView = false
            });

            // A queue profile overrides info.Category whenever its row is found; a missing row
            // leaves the earlier category in place.
            if (info.QueueProfile != Guid.Empty)
            {
                var queueClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("ITSMEQMClassBase");
                // Loads only the Category column of the queue-class row whose ID equals the
                // profile id; only the first row is used.
                var dataRows = FragmentRequestBase.SimpleLoad(queueClassId, " Category", $"ID = '{info.QueueProfile}'");
                if (dataRows.Rows.Count > 0)
                {
                    var dataRow = dataRows.Rows[0];
                    category = dataRow.Field<Guid>("Category");
                }
            }

            // Template fallback runs only when no category is known yet. FirstOrDefault over Guid?
            // yields null when no row matches, which becomes Guid.Empty.
            if (category == Guid.Empty && template != Guid.Empty)
            {
                category = _dbProvider
                           .GetData("SPSQuickCallClassBase", "SUBQUERY(SPSActivityTemplateClassBase As a, a.Category, a.UsedInTypeSPSQuickCallType = base.UsedInTypeSPSQuickCallType) As Category", $"ID = '{template}'", row => row.Field<Guid?>("Category"))
                           .FirstOrDefault() ?? Guid.Empty;
            }

            // Last fallback: the configured default category for service requests or incidents,
            // depending on the requested type.
            if (category == Guid.Empty)
            {
                category = ticketType == TicketType.ServiceRequest ? _sdSettings.DefaultCategoryServiceRequests : _sdSettings.DefaultCategoryIncidents;
            }

            // Finds candidate SLAs for the final category, passing a priority of -1 along with
            // impact, urgency and the current local time.
            var slaItem = _activityService.GetSuitableSLAsForTicket(new TicketInfoForSla
            {
                TicketType = ticketType,
                User = info.User,
                CreatedDate = DateTime.Now,
                Category = category,
                Priority = -1,
                Impact = info.Impact,
                Urgency = info.Urgency
            });

            // An SLA given in the request wins over the tightest suitable one. Priority is
            // computed from impact and urgency, not taken from the request.
            _incidentService.Update(new UpdateIncidentInfo
            {
                Id = objectId,
                ActivityTicketType = ticketType,
                SLA = info.SLA != Guid.Empty ? info.SLA : slaItem.TightestItem,
                Category = category,
                RecalculateResponsibleRole = true,
                NewInformationReceived = true,
                QueueProfile = info.QueueProfile,
                ResponsibleRole = info.ResponsibleRole,
                Priority = ActivityCommon.GetPriorityFromImpactAndUrgency(info.Impact, info.Urgency)
            });
            return info.ObjectID;
        }

        /// <summary>
        /// Stamps the journal entry's type, optionally sets the user from the current principal,
        /// creates the activity, and writes the journal only afterwards because it may need the new
        /// activity's recipient role.
        /// </summary>
        private Guid CreateCoRuActivity(TicketType type, TicketCreateInfo createInfo)
        {
            if (createInfo.JournalEntry != null)
            {
                // GetTypeId(TicketType) returns Guid.Empty for types not in its switch.
                createInfo.JournalEntry.TypeId = GetTypeId(type);
            }
            if (createInfo.SetUserFromPrincipal)
            {
                createInfo.User = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;
            }
            var activityId = _ticketService.CreateActivity(type, createInfo);
            if (createInfo.JournalEntry != null)
            {
                // Reads RecipientRole of the just-created activity; when there is no row or the
                // value is null, the journal entry goes out without a role parameter.
                var recipientRole = _dbProvider
                                    .GetData("SPSActivityClassBase", "RecipientRole", $"[Expression-ObjectID] = '{activityId}'", row => row.Field<Guid?>("RecipientRole"))
                                    .FirstOrDefault();
                if (recipientRole.HasValue)
                {
                    // The parameter array is copied into a list, extended with the role, and
                    // assigned back as a new array.
                    var parameters = createInfo.JournalEntry.Parameters.ToList<JournalEntryParameterBase>();
                    parameters.Add(new JournalEntryDataObjectParameter("role", SVMConst.SPSScRoleClassBaseId, recipientRole.Value));
                    createInfo.JournalEntry.Parameters = parameters.ToArray();
                }
                _journalService.AddJournalEntry(createInfo.JournalEntry);
            }
            return activityId;
        }

        /// <summary>
        /// Rejects null or empty input, then accepts all ids in one call, passing a type-id array
        /// aligned by index with the ids.
        /// </summary>
        public void Accept(Guid[] ids)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (ids == null || ids.Length == 0)
                {
                    throw new ArgumentException("Object ids are not defined");
                }
                // One type lookup per id; typeId[i] belongs to ids[i].
                var typeId = ids.Select(GetTypeId).ToArray();
                var commonActivityService = new CommonActivityService();
                commonActivityService.AcceptActivities(typeId, ids);
            }
        }

        /// <summary>
        /// Takes over the tickets. When an activity type for identifying resolutions is configured,
        /// it also sets an auto time-tracking status for each ticket for the current user.
        /// </summary>
        public void TakeOver(Guid[] ticketIds)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (ticketIds == null || ticketIds.Length == 0)
                {
                    throw new ArgumentException("Object ids are not defined");
                }
                var commonActivityService = new CommonActivityService();
                commonActivityService.TakeOverActivities(ticketIds);

                var activityType = _attSettings.IdentifyResolutionsActivityType;
                // With no configured activity type, the method returns after the take-over and no
                // time-tracking status is set.
                if (activityType == null)
                {
                    return;
                }
                // Builds one status per ticket with a UTC start time; each ticket needs its own
                // GetTicketInfo lookup for the type name and ticket number.
                var identifyResolutionModes =
                    ticketIds
                        .Select(
                            ticketId =>
                                {
                                    var ticketInfo = _activityService.GetTicketInfo(ticketId);
                                    return new TrackTimeItemStatus
                                           {
                                               ObjectId = ticketId,
                                               TypeName = _schemaService.GetTypeNameById(ticketInfo.TypeId),
                                               TicketId = ticketInfo.TicketNumber,
                                               StartDate = DateTime.UtcNow,
                                               ActivityType = (ActivityTypeList?)activityType
                                           };
                                })
                        .ToArray();
                _autoTimeTrackingService.SetStatus(
                    SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                    identifyResolutionModes,
                    "");
            }
        }

        public void MarkAsRead(Guid[] ids)
        {
            MarkAsReadOrUnread(ids, true);
        }

        public void MarkAsUnread(Guid[] ids)
        {
            MarkAsReadOrUnread(ids, false);
        }

        /// <summary>
        /// Shared body of MarkAsRead and MarkAsUnread: true marks read, false marks unread; both
        /// get the same validation and per-id type array.
        /// </summary>
        private static void MarkAsReadOrUnread(Guid[] ids, bool state)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (ids == null || ids.Length == 0)
                {
                    throw new ArgumentException("Object ids are not defined");
                }
                var typeId = ids.Select(GetTypeId).ToArray();
                var commonActivityService = new CommonActivityService();
                if (state)
                {
                    commonActivityService.MarkAsReadActivities(typeId, ids);
                }
                else
                {
                    commonActivityService.MarkAsUnreadActivities(typeId, ids);
                }
            }
        }

        /// <summary>
        /// Returns one ticket to its role with a comment, passing both a plain-text and an HTML
        /// form to Postback.
        /// </summary>
        public void ReturnToRole(Guid ticketId, string comments)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (ticketId == Guid.Empty)
                {
                    throw new ArgumentException("object id is empty");
                }
                var commonActivityService = new CommonActivityService();
                // Example: "<p>Hi</p>" counts as HTML, so the text is derived and the HTML kept; a
                // plain "Hi" is kept as text and an HTML form is generated.
                var isHtmlMessage = HtmlConverter.IsHtml(comments);
                var commentsText = isHtmlMessage ? HtmlConverter.ConvertHtmlToPlainText(comments) : comments;
                var commentsHtml = isHtmlMessage ? comments : HtmlConverter.ConvertPlainTextToHtml(comments);
                commonActivityService.Postback(GetTypeId(ticketId), ticketId, commentsText, commentsHtml);
            }
        }

        /// <summary>
        /// Checks, in order, the ids, that a role or user target is set, and that initiators exist
        /// for initiator types; only the final Forward call runs inside the security context.
        /// </summary>
        public void Forward(ForwardTicketsInfo data)
        {
            if (data?.ObjectIds == null || data.ObjectIds.Length == 0)
            {
                throw new ArgumentException("Object ids are not defined");
            }
            if (data.RoleId == Guid.Empty && data.UserId == Guid.Empty)
            {
                throw new ArgumentException("Forward Role or User is not set");
            }
            var requestTypeId = data.TypeId;
            // All objects are treated as the single TypeId given in the request.
            if (_typesWithInitiator.Contains(requestTypeId))
            {
                // Collects ticket numbers of listed objects whose Initiator is null; for example,
                // two such tickets T1 and T2 produce the message argument "T1,T2".
                var ticketsWithEmptyInitiator =
                    _dbProvider.GetData("SPSActivityClassBase", "TicketNumber", "Initiator IS NULL AND " + AsqlHelper.BuildInCondition("[Expression-ObjectID]", data.ObjectIds), row => row.Field<string>("TicketNumber")).ToArray();
                if (ticketsWithEmptyInitiator.Length > 0)
                {
                    throw new ArgumentException(GetPageString("InitiatorsAreNotSet.Message", string.Join(",", ticketsWithEmptyInitiator)));
                }
            }

            var manualForwardText = data.Comments;
            // Forward receives only the HTML form; plain text is converted to HTML.
            var commentsHtml = HtmlConverter.IsHtml(manualForwardText)
                                   ? manualForwardText
                                   : HtmlConverter.ConvertPlainTextToHtml(manualForwardText);

            // Each descriptor pairs an object id with the request's type id.
            var objectInfos = data.ObjectIds.Select(objectId => new ObjectDescriptor(objectId, requestTypeId)).ToList();

            using (new SpsBizLogicSecurityContext())
            {
                _commonActivityService.Forward(data.RoleId, data.UserId, data.OlaId, objectInfos.ToArray(), commentsHtml);
            }
        }

        /// <summary>
        /// Closes each object in turn through ITicketService. An empty array does nothing. The
        /// first exception stops the loop and is wrapped in a ServiceManagerException, while
        /// objects closed earlier in the loop stay closed.
        /// </summary>
        public void Close(CloseIncidentsInfo data)
        {
            if (data.ObjectIds == null)
            {
                throw new ArgumentNullException(nameof(CloseIncidentsInfo.ObjectIds));
            }

            if (data.Comments == null)
            {
                throw new ArgumentNullException(nameof(CloseIncidentsInfo.Comments));
            }

            try
            {
                var payload = data;
                // |= only ever switches the flag on: with two or more ids it becomes true; with
                // one id it keeps whatever the caller sent.
                payload.SkipFailIfAlreadyClosed |= data.ObjectIds.Length > 1; //Loop should not break on already closed incidents in mass closing mode
                foreach (var objectId in data.ObjectIds)
                {
                    // The same payload is reused and only its Id changes between calls.
                    payload.Id = objectId;
                    _ticketService.Close(payload, null);
                }
            }
            catch (Exception exception)
            {
                throw new ServiceManagerException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Requires ids and a reminder date; DateTime.MinValue counts as not set. All objects are
        /// paused in one PauseActivities call that carries both comment forms.
        /// </summary>
        public void Pause(RequestPauseTicketsInfo data)
        {
            if (data == null || data.ObjectIds == null || data.ObjectIds.Length == 0)
            {
                throw new ArgumentException("Object ids are not defined");
            }
            if (data.ReminderDate == DateTime.MinValue)
            {
                throw new ArgumentException(GetPageString("ReminderDateMandatory.Message"));
            }
            var isHtmlMessage = HtmlConverter.IsHtml(data.Comments);
            var commentsText = isHtmlMessage ? HtmlConverter.ConvertHtmlToPlainText(data.Comments) : data.Comments;
            var commentsHtml = isHtmlMessage ? data.Comments : HtmlConverter.ConvertPlainTextToHtml(data.Comments);
            // Type ids are resolved before entering the security context, one lookup per id,
            // aligned by index with ObjectIds.
            var typeId = data.ObjectIds.Select(GetTypeId).ToArray();
            using (new SpsBizLogicSecurityContext())
            {
                var info = new PauseTicketsInfo
                           {
                               TypeIds = typeId,
                               ObjectIds = data.ObjectIds,
                               Comments = commentsText,
                               CommentsHtml = commentsHtml,
                               NotEscalateWhilePaused = data.NotEscalateWhilePaused,
                               Reason = data.Reason,
                               ReminderDate = data.ReminderDate
                           };
                _commonActivityService.PauseActivities(info);
            }
        }

        /// <summary>
        /// Reopens each object separately with the reason in plain-text and HTML form; validation
        /// runs inside the security context here.
        /// </summary>
        public void Reopen(RequestReopenTicketsInfo data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (data == null || data.ObjectIds == null || data.ObjectIds.Length == 0)
                {
                    throw new ArgumentException("Object ids are not defined");
                }
                string text;
                string reasonHtml;
                if (HtmlConverter.IsHtml(data.Reason))
                {
                    text = HtmlConverter.ConvertHtmlToPlainText(data.Reason);
                    reasonHtml = data.Reason;
                }
                else
                {
                    text = data.Reason;
                    reasonHtml = HtmlConverter.ConvertPlainTextToHtml(data.Reason);
                }
                var commonActivityService = new CommonActivityService();
                foreach (var objectId in data.ObjectIds)
                {
                    // The HTML reason goes through HtmlSanitizer before each reopen call; the
                    // plain text is passed as derived.
                    commonActivityService.Reopen(GetTypeId(objectId), objectId, text, Valnonex.Common.Html.Helpers.HtmlSanitizer.SanitizeHtml(reasonHtml));
                }
            }
        }

        /// <summary>
        /// Records a time entry for each ticket. When auto time tracking is enabled for the current
        /// user, it flags the entry as manually changed and adds a journal entry with the activity
        /// type name and duration.
        /// </summary>
        public void TrackWorkingTime(TrackTimeTicketsInfo data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (data == null || data.ObjectIds == null || data.ObjectIds.Length == 0)
                {
                    throw new ArgumentException("Ticket object ids are not defined");
                }
                var commonActivityService = new CommonActivityService();
                // Deferred query: GetTypeId runs for each object only when the foreach below
                // enumerates it, and the sequence is enumerated once.
                var trackInfoItems = data.ObjectIds.Select(
                    objectId => new TrackTimeInfo
                                {
                                    TypeId = GetTypeId(objectId),
                                    ObjectId = objectId,
                                    ActivityType = data.ActivityType,
                                    Begin = data.Begin,
                                    End = data.End,
                                    Description = data.Description,
                                    Minutes = (float)data.Minutes
                                });
                foreach (var trackInfo in trackInfoItems)
                {
                    // The user and their auto-tracking state are queried again for every item
                    // rather than once per call.
                    var userId = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;
                    var isTimeTrackingEnabled = _autoTimeTrackingService.IsEnabled(userId);
                    trackInfo.ManuallyChanged = isTimeTrackingEnabled;
                    commonActivityService.TrackTime(trackInfo);
                    if (isTimeTrackingEnabled)
                    {
                        // The format key is looked up in TimeTrackingService's resources, not this
                        // class's; argument 0 is the activity type name and argument 1 the
                        // duration.
                        const string formatStingKey = "AddTTRecordManually";
                        var duration = TimeTrackingHelper.ConvertDurationToTimeSpan(trackInfo.Minutes, true);
                        var activityTypeName = TimeTrackingHelper.GetActivityTypeDisplayName(trackInfo.ActivityType);
                        var jounrnalMessage = string.Format(GRM.GetString(typeof(TimeTrackingService), formatStingKey), activityTypeName, duration);
                        var journalEntryInfo = TimeTrackingHelper.CreateTimeTrackingJournalEntity(trackInfo.TypeId, trackInfo.ObjectId, jounrnalMessage, userId, 303);
                        _journalService.AddJournalEntry(journalEntryInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an object's type id from its object id, one lookup per call.
        /// </summary>
        private static Guid GetTypeId(Guid objectId)
        {
            return DataHelper.GetTypeId(objectId);
        }

        /// <summary>
        /// Maps the ticket enum to platform type ids; any value not listed yields Guid.Empty.
        /// </summary>
        private static Guid GetTypeId(TicketType type)
        {
            switch (type)
            {
                case TicketType.Task:
                    return SVMConst.TaskTypeId;
                case TicketType.TaskTicket:
                    return SVMConst.TicketTypeId;
                case TicketType.Incident:
                    return SVMConst.IncidentTypeId;
                case TicketType.ServiceRequest:
                    return SVMConst.ServiceRequestTypeId;
                case TicketType.Problem:
                    return SVMConst.ProblemTypeId;
                case TicketType.ChangeRequest:
                    return SVMConst.ChangeRequestTypeId;

                default:
                    return Guid.Empty;
            }
        }

        /// <summary>
        /// Sets ProcessUntilDate on each object and saves them one by one. Every exception,
        /// including the validation errors, is rethrown as a ServiceManagerException, and objects
        /// saved before a failure keep the new deadline.
        /// </summary>
        public void SetDeadline(DeadlineTicketRequest data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                try
                {
                    if (data == null || data.ObjectIds == null || data.ObjectIds.Length == 0)
                    {
                        throw new ArgumentException("Object ids are not defined");
                    }
                    if (data.Deadline == DateTime.MinValue)
                    {
                        throw new ArgumentException(GetPageString("DeadlineMandatory.Message"));
                    }
                    foreach (var guid in data.ObjectIds)
                    {
                        var item = ObjectRequest.GetSPSObject(GetTypeId(guid), guid);
                        item["SPSActivityClassBase"]["ProcessUntilDate"] = data.Deadline;
                        item.Update();
                    }
                }
                catch (Exception exception)
                {
                    throw new ServiceManagerException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Builds a schedule definition, applies the cycle limit, and stores it in the object's
        /// schedule fragment, creating the fragment with a new RecurrenceID on first use. It also
        /// moves ProcessUntilDate to the day after the later of StartFrom and today.
        /// </summary>
        public void SetRecurrency(RecurrencyTicketRequest data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                try
                {
                    // A disabled recurrence still stores a daily definition, marked IsDisabled,
                    // instead of the detailed pattern.
                    ScheduleDefinition def = data.Disabled ? ScheduleDefinition.Create(ScheduleType.Daily) : FillDefinition(data);
                    def.Name = "TaskScheduleName";
                    def.IsDisabled = data.Disabled;
                    def.StartFrom = data.StartFrom;
                    // The server's local midnight is converted to UTC as if it were in the user's
                    // time zone.
                    var today = ConvertHelper.LocalTimeToUTC(DateTime.Now.Date, GetUserTimeZone());
                    // Numeric cycle codes: 2 ends on EndAfter, converted from user-local time to
                    // UTC; 1 limits the number of repetitions; any other value means no limit.
                    switch (data.CycleLimit)
                    {
                        case 2:
                            def.CycleLimit = talnerex.ServiceManager.Common.CycleType.EndAfter;
                            def.EndAfter = ConvertHelper.LocalTimeToUTC(data.EndAfter, GetUserTimeZone());
                            break;
                        case 1:
                            def.CycleLimit = talnerex.ServiceManager.Common.CycleType.MaxRepetitions;
                            def.MaxCycle = data.MaxCycle;
                            break;
                        default:
                            def.CycleLimit = talnerex.ServiceManager.Common.CycleType.NoLimits;
                            break;
                    }
                    var item = ObjectRequest.GetSPSObject(GetTypeId(data.ObjectID), data.ObjectID);
                    // The first schedule creates and adds a new fragment; later calls overwrite
                    // fragment 0 and keep its existing RecurrenceID.
                    if (item.GetFragmentCount("PLBEActivationClassSchedule") == 0)
                    {
                        var fragment = item.CreateFragment("PLBEActivationClassSchedule");
                        fragment["RecurrenceID"] = Guid.NewGuid();
                        def.Store(fragment);
                        item.AddFragment("PLBEActivationClassSchedule", fragment);
                        // Example: StartFrom ten days ahead gives a deadline of StartFrom plus one
                        // day; a StartFrom in the past gives today plus one day.
                        item["SPSActivityClassBase"]["ProcessUntilDate"] = (def.StartFrom > today ? def.StartFrom : today).AddDays(1);
                    }
                    else
                    {
                        item["SPSActivityClassBase"]["ProcessUntilDate"] = (def.StartFrom > today ? def.StartFrom : today).AddDays(1);
                        def.Store(item["PLBEActivationClassSchedule", 0]);
                    }
                    item.Update();
                }
                catch (Exception exception)
                {
                    throw new ServiceManagerException(exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// With the feature off, every id maps to the incident name. With it on, known type ids map
        /// to their names, a missing row gives an empty string, and any other type falls through to
        /// the incident name.
        /// </summary>
        public string GetTicketEntityType(Guid ticketId)
        {
            if (_sdSettings.TicketAndServiceRequestEnabled)
            {
                var objectType = _dbProvider
                                 .RunInUiTransaction(() =>
                                                         _dbProvider
                                                             .GetData("SPSCommonClassBase", "TypeID", $"[Expression-ObjectID] = '{ticketId}'", row => row.Field<Guid?>("TypeID")).FirstOrDefault() ??
                                                     Guid.Empty);
                if (objectType == SVMConst.TicketTypeId)
                {
                    return _ticketTypeName;
                }
                if (objectType == SVMConst.IncidentTypeId)
                {
                    return _incidentTypeName;
                }
                if (objectType == SVMConst.ServiceRequestTypeId)
                {
                    return _serviceRequestTypeName;
                }
                if (objectType == Guid.Empty)
                {
                    return string.Empty;
                }
            }
            return _incidentTypeName;
        }

        /// <summary>
        /// Turns request fields into a concrete schedule; any schedule type not listed becomes
        /// daily with DaysPeriod.
        /// </summary>
        private static ScheduleDefinition FillDefinition(RecurrencyTicketRequest data)
        {
            switch (data.ScheduleType)
            {
                case ScheduleTypes.WeekdayBased:
                    var wdef = (WeeklyDefinition)ScheduleDefinition.Create(ScheduleType.Weekly);
                    // For weekday-based schedules, the week period is taken from DaysPeriod.
                    wdef.WeeksPeriod = data.DaysPeriod;
                    // Each day is enabled when its flag is set in WeekMask; for example, a mask
                    // holding only Monday and Friday enables just those two days.
                    wdef.WeekDays[DayOfWeek.Monday] = (data.WeekMask & DaysMasks.Monday) == DaysMasks.Monday;
                    wdef.WeekDays[DayOfWeek.Tuesday] = (data.WeekMask & DaysMasks.Tuesday) == DaysMasks.Tuesday;
                    wdef.WeekDays[DayOfWeek.Wednesday] = (data.WeekMask & DaysMasks.Wednesday) == DaysMasks.Wednesday;
                    wdef.WeekDays[DayOfWeek.Thursday] = (data.WeekMask & DaysMasks.Thursday) == DaysMasks.Thursday;
                    wdef.WeekDays[DayOfWeek.Friday] = (data.WeekMask & DaysMasks.Friday) == DaysMasks.Friday;
                    wdef.WeekDays[DayOfWeek.Saturday] = (data.WeekMask & DaysMasks.Saturday) == DaysMasks.Saturday;
                    wdef.WeekDays[DayOfWeek.Sunday] = (data.WeekMask & DaysMasks.Sunday) == DaysMasks.Sunday;
                    return wdef;
                case ScheduleTypes.Monthly:
                    // IsDay picks a fixed day of the month; otherwise an nth-weekday pattern is
                    // built from DayNumber and ActivationDay.
                    if (data.IsDay)
                    {
                        var monthlyDayDefinition = (MonthlyDayDefinition)ScheduleDefinition.Create(ScheduleType.Monthly);
                        monthlyDayDefinition.DayOfMonth = data.DayOfMonth;
                        monthlyDayDefinition.MonthPeriod = data.MonthPeriod;
                        return monthlyDayDefinition;
                    }
                    var monthlyWeekDefinition = (MonthlyWeekDefinition)ScheduleDefinition.Create(ScheduleType.MonthlyByWeek);
                    // Integers are cast straight to the enums with no range check here.
                    monthlyWeekDefinition.DayNumber = (GenericNumber)data.DayNumber;
                    monthlyWeekDefinition.ActivationDay = (GenericDay)data.ActivationDay;
                    monthlyWeekDefinition.MonthPeriod = data.MonthPeriod;
                    return monthlyWeekDefinition;
                case ScheduleTypes.Yearly:
                    // Yearly schedules use the same choice: a fixed day in NumberOfMonth, or an
                    // nth weekday in that month.
                    if (data.IsDay)
                    {
                        var yearlyDayDefinition = (YearlyDayDefinition)ScheduleDefinition.Create(ScheduleType.Yearly);
                        yearlyDayDefinition.NumberOfMonth = data.NumberOfMonth;
                        yearlyDayDefinition.DayOfMonth = data.DayOfMonth;
                        return yearlyDayDefinition;
                    }
                    var yearlyWeekDefinition = (YearlyWeekDefinition)ScheduleDefinition.Create(ScheduleType.YearlyByWeek);
                    yearlyWeekDefinition.DayNumber = (GenericNumber)data.DayNumber;
                    yearlyWeekDefinition.ActivationDay = (GenericDay)data.ActivationDay;
                    yearlyWeekDefinition.NumberOfMonth = data.NumberOfMonth;
                    return yearlyWeekDefinition;
                default:
                    var ddef = (DailyDefinition)ScheduleDefinition.Create(ScheduleType.Daily);
                    ddef.DaysPeriod = data.DaysPeriod;
                    return ddef;
            }
        }

        /// <summary>
        /// Looks up a resource string keyed to this class.
        /// </summary>
        private static string GetPageString(string key)
        {
            return GRM.GetString(typeof(TicketManagementService), key);
        }

        /// <summary>
        /// Fills the resource string's placeholders with the arguments using string.Format.
        /// </summary>
        private static string GetPageString(string key, params object[] args)
        {
            return string.Format(GetPageString(key), args);
        }

        /// <summary>
        /// Uses the session's ClientTimeZone when a request-properties provider is registered and
        /// the stored value is a TimeZoneInfo; otherwise returns the server's local zone.
        /// </summary>
        private static TimeZoneInfo GetUserTimeZone()
        {
            IRequestPropertiesProvider propertiesProvider;
            TimeZoneInfo userTimeZoneInfo;
            if (ContainerFactory.Resolver.IsRegistered<IRequestPropertiesProvider>())
            {
                propertiesProvider = ContainerFactory.Resolver.Get<IRequestPropertiesProvider>();
                if (propertiesProvider.TryGetSessionKey("ClientTimeZone", out var _timezone) &&
                    (userTimeZoneInfo = _timezone as TimeZoneInfo) != null)
                {
                    return userTimeZoneInfo;
                }
            }
            return TimeZoneInfo.Local;
        }
    }
}
