/*
 * Tracks how long a user works on tickets and books that time as activity records through the
 * common activity service. All tracking state is static and shared by every instance: actions by
 * ID, a per-user list of action IDs whose last entry is the current action, and a per-user array
 * of items in progress. TrackUserAction is the entry point for widget events; from the widget type
 * and ticket state it decides whether to book the previous action, start a new current action, or
 * mark a ticket as in progress. SetStatus and Stop book everything pending before replacing the
 * in-progress items. Booking splits the measured seconds among the items, skips spans under the
 * configured threshold and takes the activity type from settings, while a user is tracked only if
 * the mode, a user exclusion list and membership in configured roles allow it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Instances hold only injected services and settings; the tracking state below is static, so
    /// every instance in the process shares it.
    /// </summary>
    public sealed class AutoTimeTrackingService : IAutoTimeTrackingService
    {
        /// <summary>
        /// State that IsProgressActivityForUser treats as in progress; the next two values are the
        /// states IsClosed treats as closed.
        /// </summary>
        private const int _activityInProgress = 202;
        private const int _activityClosed = 204;
        private const int _changeClosed = 10013;
        /// <summary>
        /// Cache key under which GetRoleIDs stores the role mapping table.
        /// </summary>
        private const string _roleIDCacheKey = "AutoTimeTrackingService_RoleIDs";
        /// <summary>
        /// When this role is among the configured roles, IsUserInAllowedRoles accepts any user
        /// without querying membership.
        /// </summary>
        private static readonly Guid _everyoneRoleID = new Guid("b8f569f3-8ef5-e011-ace1-0021974c3aef");
        /// <summary>
        /// Maps wizard service operation IDs to the names GetActivityType switches on; operations
        /// not listed fall through to the identify-resolutions activity type.
        /// </summary>
        private static readonly Dictionary<Guid, string> _supportedOperationIDs = new Dictionary<Guid, string>
        {
            { new Guid("2F6BAC37-1224-E611-DA9B-7824AF9B4C8C"), "TakeOver" },
            { new Guid("E58A2235-1953-E611-109C-D850E6420719"), "Forward" },
            { new Guid("865675E0-562E-E611-0A9C-D850E6420719"), "Pause" },
            { new Guid("17835686-5A0A-E711-B893-D43D7E57185C"), "CloseTicket" },
            { new Guid("E277D078-CC57-E611-119C-8000600FE800"), "CloseProblem" },
            { new Guid("E91E9500-DE6D-E611-1B9C-D850E6420719"), "CloseTask" },
            { new Guid("9C41609F-AA75-E611-1F9C-D850E6420719"), "CloseChange" },
        };
        private static readonly CacheDefault _cache = CacheDefault.Instance;
        /// <summary>
        /// Serialises the first load of the role table in GetRoleIDs so that only one thread
        /// queries it while the cache is empty.
        /// </summary>
        private static readonly object _cacheLock = new object();
        /// <summary>
        /// Configured role ID to mapped role ID, rebuilt by EnabledForRoles; every access locks on
        /// this dictionary itself.
        /// </summary>
        private static readonly Dictionary<Guid, Guid> _roleIDs = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Every known action by its ID; SetCurrentAction adds entries and ResetAction removes
        /// them.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, TrackTimeUserAction> _actions = new ConcurrentDictionary<Guid, TrackTimeUserAction>();
        /// <summary>
        /// Per user, the IDs of that user's pending actions in order of use; the last node is the
        /// current action.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, LinkedList<Guid>> _userActionIDs = new ConcurrentDictionary<Guid, LinkedList<Guid>>();
        /// <summary>
        /// Per user, the items counted as in progress, booked by SaveInProgressItems and replaced
        /// by SetStatus.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, TrackTimeItemStatus[]> _itemsInProgress = new ConcurrentDictionary<Guid, TrackTimeItemStatus[]>();
        /// <summary>
        /// One lock object per user, so TrackUserAction calls for the same user run one at a time.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, object> _locks = new ConcurrentDictionary<Guid, object>();

        /// <summary>
        /// Hash of the configured role list at the last rebuild of _roleIDs; 0 is treated as not
        /// built yet.
        /// </summary>
        private static volatile int _currentRoleIDsHash;

        private readonly IDbProvider _dbProvider;
        private readonly ISchemaService _schemaService;
        private readonly IActivityService _activityService;
        private readonly ICommonActivityService _commonActivityService;
        private readonly TimeTrackingDbSettings _settings;

        /// <summary>
        /// Passes null settings, so the settings are built from the global time tracking
        /// configuration.
        /// </summary>
        public AutoTimeTrackingService(ISchemaService schemaService, IActivityService activityService, ICommonActivityService commonActivityService, IDbProvider dbProvider)
            : this(schemaService, activityService, commonActivityService, dbProvider, null)
        {
        }

        /// <summary>
        /// Settings can be supplied directly here; when null, they are read from global
        /// configuration.
        /// </summary>
        internal AutoTimeTrackingService(ISchemaService schemaService, IActivityService activityService, ICommonActivityService commonActivityService, IDbProvider dbProvider, TimeTrackingDbSettings settings)
        {
            _dbProvider = dbProvider;
            _schemaService = schemaService;
            _activityService = activityService;
            _commonActivityService = commonActivityService;
            _settings = settings ?? new TimeTrackingDbSettings(GlobalConfigurationProvider.Instance.ServiceDeskTimeTrackingConfiguration);
        }

        /// <summary>
        /// Returns the mapped role IDs for the configured roles and rebuilds the mapping whenever
        /// the configured list changes.
        /// </summary>
        private IEnumerable<Guid> EnabledForRoles
        {
            get
            {
                // Sorting makes the hash independent of the order in which roles appear in
                // configuration.
                var enabledRoleIDs = _settings.EnabledForRoles.OrderBy(GetSelf).ToArray();
                var enabledRoleIDsHash = GetHash(enabledRoleIDs);
                // An empty configured list hashes to 0, so in that case the mapping is rebuilt on
                // every read.
                if (_currentRoleIDsHash == 0 || _currentRoleIDsHash != enabledRoleIDsHash)
                {
                    lock (_roleIDs)
                    {
                        // The role table comes from the cache, so a rebuild normally needs no
                        // query.
                        var roleIDs = GetRoleIDs();

                        _roleIDs.Clear();

                        foreach (var enabledRoleID in enabledRoleIDs)
                        {
                            // A configured role that is not present in the role table is skipped.
                            if (roleIDs.TryGetValue(enabledRoleID, out var roleID))
                            {
                                _roleIDs.Add(enabledRoleID, roleID);
                            }
                        }

                        _currentRoleIDsHash = enabledRoleIDsHash;
                    }
                }

                // A copy of the dictionary's values is taken under the lock.
                lock (_roleIDs)
                {
                    return _roleIDs.Values.ToArray();
                }
            }
        }

        /// <summary>
        /// A user is tracked only in AllAuto mode, when not listed as disabled, and when in an
        /// allowed role; only the role check may reach the database.
        /// </summary>
        public bool IsEnabled(Guid userID)
        {
            return _settings.Mode == TimeTrackingMode.AllAuto
                && !_settings.DisabledForUsers.Contains(userID)
                && IsUserInAllowedRoles(userID);
        }

        /// <summary>
        /// SupportTypes comes from splitting the comma-separated type setting, e.g. "A,B" gives two
        /// entries; the status check interval is fixed at 20.
        /// </summary>
        public TrackTimeSettings GetSettings(Guid userId)
        {
            return new TrackTimeSettings
            {
                IsEnabled = IsEnabled(userId),
                SupportTypes = _settings.SupportedActivityCiTypes.Split(','),
                Threshold = _settings.TimeTrackingThreshold,
                CheckItemStatusInterval = 20
            };
        }

        /// <summary>
        /// Prefers the current action's items and falls back to the in-progress items; a user who
        /// is not enabled gets null.
        /// </summary>
        public TrackTimeItemStatus[] GetStatus(Guid userID)
        {
            var items =
                IsEnabled(userID)
                ? GetCurrentAction(userID)?.Items ?? GetItemsInProgress(userID)
                : null;

            // A single item without a ticket number gets one filled in place from its activity, or
            // the localized new-activity label when the activity is not found, so the stored item
            // changes too.
            if (items != null && items.Length == 1 && items[0].TicketId == null)
            {
                items[0].TicketId = GetActivityInfo(items[0].ObjectId)?.TicketNumber ?? GetPageString("NewActivity");
            }

            return items;
        }

        /// <summary>
        /// Books the current action and in-progress items first, then replaces the in-progress
        /// items with status; nothing happens for users who are not enabled.
        /// </summary>
        public void SetStatus(Guid userID, TrackTimeItemStatus[] status, string description = "")
        {
            if (IsEnabled(userID))
            {
                SaveTimeTracking(userID, GetCurrentAction(userID), description);
                _itemsInProgress[userID] = status;
            }
        }

        public void Stop(Guid userId)
        {
            // With null status, pending time is booked with the manual-stop description, and an
            // enabled user has no in-progress items afterwards.
            SetStatus(userId, null, GetPageString("ManuallyStoppedDescription"));
        }

        public void TrackUserAction(Guid userId, TrackTimeUserAction actionData)
        {
            // GetOrAdd returns the same object for every call with this user, so the lock
            // serialises this user's actions only.
            var locker = _locks.GetOrAdd(userId, _ => new object());

            lock (locker)
            {
                switch (actionData.WidgetAction)
                {
                    // Books the action with the given ID and removes it from the user's list.
                    case TrackTimeWidgetActionTypes.StartTracking:
                        SaveAction(userId, actionData.ID);
                        break;
                    // Books the user's pending actions starting from the newest.
                    case TrackTimeWidgetActionTypes.StartTracking_Multiple:
                        SaveAllActions(userId);
                        break;
                    case TrackTimeWidgetActionTypes.StartTracking_Current:
                        SaveLastAction(userId);
                        break;
                    // A new tracking request is ignored when it has no items or matches the
                    // current action.
                    case TrackTimeWidgetActionTypes.NewTracking:
                        var items = actionData.Items;
                        if (items != null && items.Length > 0)
                        {
                            var currentAction = GetCurrentAction(userId);
                            if (!ActionsAreEqual(currentAction, actionData))
                            {
                                var isDialog = actionData.WidgetType == TrackTimeWidgetTypes.Dialog;
                                var isPreview = actionData.WidgetType == TrackTimeWidgetTypes.ContentPreview;
                                var isWizard = actionData.WidgetType == TrackTimeWidgetTypes.Wizard;

                                // && binds tighter than ||, so only the branch for the action's
                                // widget type runs; the Process methods change state and run only
                                // after their CanTrack check passes.
                                var shouldSaveCurrentAction = isDialog && CanTrackDialog(userId, actionData, currentAction) && ProcessDialogOrPreview(userId, actionData.Items)
                                    || isPreview && CanTrackPreview(actionData) && ProcessDialogOrPreview(userId, actionData.Items)
                                    || isWizard && CanTrackWizard(actionData) && ProcessWizard(userId, currentAction);

                                if (shouldSaveCurrentAction)
                                {
                                    // The previous current action is booked and dropped before the
                                    // new one becomes current.
                                    if (currentAction != null)
                                    {
                                        SaveAction(userId, currentAction.ID);
                                    }

                                    // Start dates are reset to server time before the action is
                                    // stored.
                                    FillMissingData(actionData.Items);
                                    SetCurrentAction(userId, actionData);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A preview is tracked only when a reading activity type is configured and the first
        /// item's activity is not closed.
        /// </summary>
        private bool CanTrackPreview(TrackTimeUserAction actionData)
        {
            return _settings.ReadingTicketDetailsActivityType != null
                && !IsClosed(GetActivityInfo(actionData.Items[0].ObjectId));
        }

        private bool CanTrackDialog(Guid userID, TrackTimeUserAction actionData, TrackTimeUserAction currentAction)
        {
            // Only a dialog with exactly one item is tied to a specific activity.
            var item = actionData.Items?.Length == 1 ? actionData.Items[0] : null;

            var currentUserActivityID = item?.ObjectId;
            // Without a current action the widget action comparison is false, so
            // currentAction.Items is not read.
            var addingPartsToActiveTicket =
                actionData.WidgetAction == currentAction?.WidgetAction
                && currentUserActivityID == currentAction.Items[0].ObjectId;

            var taskIsClosed = currentUserActivityID != null && IsClosed(GetActivityInfo(currentUserActivityID.Value));

            // A dialog is tracked for an open activity that is not already the current one, when
            // it either maps to an activity type or is in progress for this user.
            return !taskIsClosed
                && !addingPartsToActiveTicket
                && (GetActivityType(actionData) != null || item != null && IsProgressActivityForUser(GetActivityInfo(item.ObjectId), userID));
        }

        private bool CanTrackWizard(TrackTimeUserAction actionData)
        {
            return GetActivityType(actionData) != null;
        }

        /// <summary>
        /// Localized description of a booked action by widget type; null for a null action or any
        /// other widget type.
        /// </summary>
        private static string GetDescription(TrackTimeUserAction action)
        {
            if (action != null)
            {
                switch (action.WidgetType)
                {
                    case TrackTimeWidgetTypes.Wizard:
                        return string.Format(GetPageString("ActionDescription"), action.ActionName);
                    case TrackTimeWidgetTypes.Dialog:
                        return GetPageString("LogActivityDescription");
                    case TrackTimeWidgetTypes.ContentPreview:
                        return GetPageString("ReadingDescription");
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the configured activity type for an action; a null result means nothing is
        /// booked, because AddTrackTimeRecord skips a null type.
        /// </summary>
        private int? GetActivityType(TrackTimeUserAction action)
        {
            if (action != null)
            {
                switch (action.WidgetType)
                {
                    case TrackTimeWidgetTypes.Wizard:
                        // The operation name decides the type: Forward gives the assignment type,
                        // any close operation gives the closure type, and everything else,
                        // including unknown operations, gives the identify-resolutions type.
                        return
                            (_supportedOperationIDs.TryGetValue(action.ServiceOperation, out var operationID) ? operationID : null) switch
                            {
                                "Forward" => _settings.AssignTicketsActivityType,
                                "CloseTask" or "CloseTicket" or "CloseProblem" or "CloseChange" => _settings.TicketsClosureActivityType,
                                _ => _settings.IdentifyResolutionsActivityType,
                            };
                    case TrackTimeWidgetTypes.Dialog:
                        var items = action.Items;
                        if (items != null && items.Length > 0)
                        {
                            switch (items[0].TypeName)
                            {
                                case SPSCiTypes.Incident:
                                case SPSCiTypes.Ticket:
                                case SPSCiTypes.ServiceRequestType:
                                    // Incoming-ticket logging applies when the activity is not
                                    // found or its state is 200 or 201; other states fall through
                                    // to null.
                                    var item = GetActivityInfo(items[0].ObjectId);
                                    if (item == null || item.State == 200 || item.State == 201)
                                    {
                                        return _settings.LogIncomingTicketsActivityType;
                                    }

                                    break;
                                case SPSCiTypes.TaskType:
                                case SPSCiTypes.WorkItemType:
                                case SPSCiTypes.ChangeRequestType:
                                    return _settings.CreatingTasksActivityType;
                            }
                        }

                        break;
                    case TrackTimeWidgetTypes.ContentPreview:
                        return _settings.ReadingTicketDetailsActivityType;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true when the dialog or preview action should become the current action, and
        /// false when its ticket becomes, or already is, the user's in-progress item.
        /// </summary>
        private bool ProcessDialogOrPreview(Guid userID, IReadOnlyList<TrackTimeItemStatus> items)
        {
            if (items != null && items.Count > 0)
            {
                var activeTicketInfo = GetActivityInfo(items[0].ObjectId);
                var itemsInProgress = GetItemsInProgress(userID);

                if (itemsInProgress != null && itemsInProgress.Length == 1)
                {
                    var itemInProgress = itemsInProgress[0];
                    // Nothing is booked when the new ticket is not the user's in-progress work (its
                    // action is then tracked, as without in-progress items), or when it is the same
                    // ticket already in progress.
                    if (!IsProgressActivityForUser(activeTicketInfo, userID))
                    {
                        return true;
                    }

                    if (itemInProgress.ObjectId == activeTicketInfo.Id)
                    {
                        return false;
                    }

                    // Only time strictly above the threshold is booked for the old in-progress
                    // ticket, e.g. with a threshold of 60 a duration of 60 is not booked but 61
                    // is; the entry is removed only after booking.
                    if (itemInProgress.Duration > _settings.TimeTrackingThreshold)
                    {
                        var activityType = (int?)itemInProgress.ActivityType ?? _settings.IdentifyResolutionsActivityType;
                        AddTrackTimeRecord(itemInProgress, activityType, DateTime.UtcNow, itemInProgress.Duration);
                        _itemsInProgress.TryRemove(userID, out _);
                    }
                }

                // The new ticket replaces the in-progress item through SetStatus, which for an
                // enabled user first books the current action and any in-progress items.
                if (IsProgressActivityForUser(activeTicketInfo, userID))
                {
                    SetInProgressItem(userID, activeTicketInfo);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Once CanTrackWizard passes, the wizard action becomes current after the in-progress
        /// items are booked up to the current action's start.
        /// </summary>
        private bool ProcessWizard(Guid userId, TrackTimeUserAction currentAction)
        {
            SaveInProgressItems(userId, currentAction, GetDescription(currentAction));
            return true;
        }

        /// <summary>
        /// Activity lookups run inside a UI transaction; null means the activity was not found.
        /// </summary>
        private ActivityTicketInfo GetActivityInfo(Guid objectId)
        {
            return _dbProvider.RunInUiTransaction(() => _activityService.GetActivityInfo(objectId, false));
        }

        /// <summary>
        /// Unknown action IDs are ignored; otherwise the action's items are booked and the action
        /// is removed from the user's list and the action table.
        /// </summary>
        private void SaveAction(Guid userID, Guid id)
        {
            var action = GetAction(id);

            if (action != null)
            {
                SaveActionItems(action.Items, GetActivityType(action), GetDescription(action));
                ResetAction(userID, id);
            }
        }

        private void SaveLastAction(Guid userId)
        {
            if (_userActionIDs.TryGetValue(userId, out var ids) && ids.Count > 0)
            {
                SaveAction(userId, ids.Last.Value);
            }
        }

        /// <summary>
        /// SaveAction removes the last ID when its action exists, so the list shrinks from its end.
        /// </summary>
        private void SaveAllActions(Guid userId)
        {
            if (_userActionIDs.TryGetValue(userId, out var ids))
            {
                while (ids.Count > 0)
                {
                    SaveAction(userId, ids.Last.Value);
                }
            }
        }

        /// <summary>
        /// The activity type and default description come from the passed action, but the items
        /// booked are those of the user's current action, read and reset before booking.
        /// </summary>
        private void SaveTimeTracking(Guid userID, TrackTimeUserAction action, string descriptionText = null)
        {
            var activityType = GetActivityType(action);
            var description = descriptionText ?? GetDescription(action);

            var currentAction = GetCurrentAction(userID);
            // Reset runs first: it removes the current action and drops its objects from the
            // in-progress items, so SaveInProgressItems does not book those objects a second time.
            ResetCurrentAction(userID);

            SaveInProgressItems(userID, currentAction, description);

            SaveActionItems(currentAction?.Items, activityType, description);
        }

        /// <summary>
        /// Books the time from the first in-progress item's start up to the start of the current
        /// action, or up to now when there is none.
        /// </summary>
        private void SaveInProgressItems(Guid userID, TrackTimeUserAction currentAction, string description = null)
        {
            IReadOnlyList<TrackTimeItemStatus> itemsInProgress = GetItemsInProgress(userID);
            var finishDate = currentAction?.Items?.Length > 0 ? currentAction.Items[0].StartDate : DateTime.UtcNow;

            if (itemsInProgress != null && itemsInProgress.Count > 0)
            {
                var seconds = (finishDate - itemsInProgress[0].StartDate).TotalSeconds;

                // The span is shared equally, e.g. 900 seconds over three items books 300 seconds,
                // 5 minutes, each; spans under the threshold stay in progress unbooked.
                if (seconds >= _settings.TimeTrackingThreshold)
                {
                    seconds /= itemsInProgress.Count;

                    foreach (var itemInProgress in itemsInProgress)
                    {
                        var activityType = (int?)itemInProgress.ActivityType ?? _settings.IdentifyResolutionsActivityType;
                        AddTrackTimeRecord(itemInProgress, activityType, finishDate, seconds, description);
                    }

                    _itemsInProgress.TryRemove(userID, out _);
                }
            }
        }

        /// <summary>
        /// Uses the first item's duration for the whole set and splits it, e.g. 600 seconds over
        /// two items books 300 seconds each, all ending now.
        /// </summary>
        private void SaveActionItems(IReadOnlyList<TrackTimeItemStatus> items, int? activityType, string description)
        {
            if (items != null && items.Count > 0 && items[0].Duration >= _settings.TimeTrackingThreshold)
            {
                var seconds = items[0].Duration / items.Count; // in case of single, will be one, in the case of multiple items will count the average

                foreach (var item in items)
                {
                    AddTrackTimeRecord(item, activityType, DateTime.UtcNow, seconds, description);
                }
            }
        }

        /// <summary>
        /// Nothing is written when no activity type is resolved or the activity is not found;
        /// minutes are seconds / 60, e.g. 90 seconds gives 1.5.
        /// </summary>
        private void AddTrackTimeRecord(TrackTimeItemStatus item, int? activityType, DateTime endDate, double seconds, string description = "")
        {
            if (activityType != null && GetActivityInfo(item.ObjectId) != null)
            {
                var data = new TrackTimeInfo
                {
                    TypeId = GetTypeID(item),
                    ObjectId = item.ObjectId,
                    ActivityType = activityType.Value,
                    Begin = item.StartDate,
                    End = endDate,
                    Description = description,
                    Minutes = (float)seconds / 60
                };

                _commonActivityService.TrackTime(data);
            }
        }

        /// <summary>
        /// Uses the schema type of the item's type name when a record with this ID exists there;
        /// otherwise takes the TypeID of the common class row whose UsedInType is this object, and
        /// throws when none is found.
        /// </summary>
        private Guid GetTypeID(TrackTimeItemStatus item)
        {
            var typeName = item.TypeName;
            var id = item.ObjectId;

            if (_dbProvider.GetRecordCount(typeName, $"ID = '{id}'") > 0)
            {
                return _schemaService.GetTypeIdByName(typeName);
            }
            else
            {
                var typeID = _dbProvider.GetData<Guid?>("SPSCommonClassBase", "TypeID", $"UsedInType = '{id}'", (DataRow r) => r.Field<Guid?>("TypeID")).FirstOrDefault();
                return typeID ?? throw new Exception("Cannot find object type ID");
            }
        }

        /// <summary>
        /// Overwrites each item's start date with the server's UTC time and fills a missing ticket
        /// number from the activity; the number stays null when the activity is not found.
        /// </summary>
        private void FillMissingData(IEnumerable<TrackTimeItemStatus> items)
        {
            foreach (var item in items)
            {
                item.StartDate = DateTime.UtcNow; // ignore the javascript dates;
                if (string.IsNullOrWhiteSpace(item.TicketId))
                {
                    item.TicketId = GetActivityInfo(item.ObjectId)?.TicketNumber;
                }
            }
        }

        /// <summary>
        /// Makes this ticket the only in-progress item, starting now, with the identify-resolutions
        /// activity type.
        /// </summary>
        private void SetInProgressItem(Guid userID, ActivityTicketInfo activeTicketInfo)
        {
            SetStatus(
                userID,
                new[]
                {
                    new TrackTimeItemStatus
                    {
                        ObjectId = activeTicketInfo.Id,
                        TypeName = _schemaService.GetTypeNameById(activeTicketInfo.TypeId),
                        TicketId = activeTicketInfo.TicketNumber,
                        StartDate = DateTime.UtcNow,
                        ActivityType = (ActivityTypeList?)_settings.IdentifyResolutionsActivityType
                    }
                });
        }

        /// <summary>
        /// Accepts everyone when the everyone role is configured; otherwise looks for a membership
        /// relation row with MemberOf equal to the user and Members among the mapped enabled roles.
        /// </summary>
        private bool IsUserInAllowedRoles(Guid userID)
        {
            return _settings.EnabledForRoles.Contains(_everyoneRoleID) ||
                _dbProvider.RunInUiTransaction(
                    () =>
                    {
                        using (new SpsBizLogicSecurityContext())
                        {
                            return _dbProvider.GetData("SchemaRelation-SPSSecurityClassRole2SPSUserClassBase", "1 AS Dummy", $"MemberOf = '{userID}' AND {Valnonex.Common.AsqlHelper.BuildInCondition("Members", EnabledForRoles)}").Rows.Count > 0;
                        }
                    });
        }

        /// <summary>
        /// An activity counts as the user's work in progress only when it is found, its state is
        /// 202 and the user is its recipient.
        /// </summary>
        private static bool IsProgressActivityForUser(ActivityTicketInfo activityInfo, Guid userID)
        {
            return activityInfo != null && activityInfo.State == _activityInProgress && activityInfo.Recipient == userID;
        }

        private static TrackTimeItemStatus[] GetItemsInProgress(Guid userID)
        {
            return _itemsInProgress.TryGetValue(userID, out var value) ? value : null;
        }

        private static TrackTimeUserAction GetAction(Guid trackingID)
        {
            return _actions.TryGetValue(trackingID, out var action) ? action : null;
        }

        /// <summary>
        /// The current action is the one whose ID is last in the user's list; null when the list is
        /// empty or that ID has no stored action.
        /// </summary>
        private static TrackTimeUserAction GetCurrentAction(Guid userID)
        {
            if (_userActionIDs.TryGetValue(userID, out var ids) && ids.Last != null && _actions.TryGetValue(ids.Last.Value, out var action))
            {
                return action;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the action unless its ID is already known, in which case the stored action is
        /// kept, then moves its ID to the end of the user's list; an ID that is already last leaves
        /// the list unchanged.
        /// </summary>
        private static void SetCurrentAction(Guid userID, TrackTimeUserAction value)
        {
            var id = value.ID;

            _actions.GetOrAdd(id, value);

            if (_userActionIDs.TryGetValue(userID, out var ids))
            {
                // FindLast finds the node nearest the end; a found node is moved, not duplicated.
                var node = ids.FindLast(id);
                if (node == null)
                {
                    node = new LinkedListNode<Guid>(id);
                }
                else if (node != ids.Last)
                {
                    ids.Remove(node);
                }
                else
                {
                    return;
                }

                ids.AddLast(node);
            }
            else
            {
                ids = new LinkedList<Guid>();
                ids.AddFirst(id);
                _userActionIDs.TryAdd(userID, ids);
            }
        }

        /// <summary>
        /// With the default ID, removes the user's current action; otherwise removes the given one.
        /// The removed action's objects are then dropped from the in-progress items.
        /// </summary>
        private static void ResetAction(Guid userID, Guid trackingID = default)
        {
            if (_userActionIDs.TryGetValue(userID, out var ids))
            {
                if (trackingID == Guid.Empty)
                {
                    if (ids.Last != null)
                    {
                        trackingID = ids.Last.Value;
                        ids.RemoveLast();
                    }
                }
                else
                {
                    ids.Remove(trackingID);
                }
            }

            // The in-progress array is rewritten only when at least one item was removed.
            if (trackingID != Guid.Empty && _actions.TryRemove(trackingID, out var action)
                && _itemsInProgress.TryGetValue(userID, out var itemsInProgress)
                && itemsInProgress != null)
            {
                var items = itemsInProgress.ToList();
                if (items.RemoveAll(item => action.Items.Any(actionItem => actionItem.ObjectId == item.ObjectId)) > 0)
                {
                    _itemsInProgress[userID] = items.ToArray();
                }
            }
        }

        private static void ResetCurrentAction(Guid userID)
        {
            ResetAction(userID);
        }

        /// <summary>
        /// Identity key selector, so OrderBy sorts the role IDs by themselves.
        /// </summary>
        private static T GetSelf<T>(T self)
        {
            return self;
        }

        /// <summary>
        /// Combines hashes as acc * 33 XOR element hash, because + binds tighter than ^; a single
        /// element with hash h gives h, and the result depends on order.
        /// </summary>
        private static int GetHash<T>(IEnumerable<T> enumerable)
        {
            return enumerable.Aggregate(0, (acc, el) => (acc << 5) + acc ^ el.GetHashCode());
        }

        // return dictionary[role database id, role object id]
        private IReadOnlyDictionary<Guid, Guid> GetRoleIDs()
        {
            // The role table is read from the process cache; a miss loads it below.
            var dictionary = _cache[_roleIDCacheKey] as IReadOnlyDictionary<Guid, Guid>;

            if (dictionary == null)
            {
                lock (_cacheLock)
                {
                    // Checked again inside the lock, so callers that waited reuse the table loaded
                    // by the first one.
                    dictionary = _cache[_roleIDCacheKey] as IReadOnlyDictionary<Guid, Guid>;

                    if (dictionary == null)
                    {
                        // Each SPSScRoleClassBase ID is mapped to its SPSSecurityClassRole ID;
                        // duplicate IDs would make ToDictionary throw.
                        var roles = _dbProvider
                            .RunInUiTransaction(
                                () => _dbProvider
                                    .GetData(
                                        "SPSScRoleClassBase",
                                        "T(SPSSecurityClassRole).ID as BaseID, ID",
                                        (string)null,
                                        row => (ID: row.Field<Guid>("ID"), BaseID: row.Field<Guid>("BaseID"))))
                            .ToDictionary(t => t.ID, t => t.BaseID);

                        var readOnlyRoleIDs = new ReadOnlyDictionary<Guid, Guid>(roles);

                        // Whatever the cache holds afterwards, this call returns the table it just
                        // built.
                        _cache.AddOrGetExisting(_roleIDCacheKey, readOnlyRoleIDs);

                        dictionary = readOnlyRoleIDs;
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// States 204 and 10013 count as closed; a null activity counts as open.
        /// </summary>
        private static bool IsClosed(ActivityTicketInfo activity)
        {
            switch (activity?.State)
            {
                case _activityClosed:
                case _changeClosed:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Two nulls match; otherwise the actions match only when their IDs differ, their widget
        /// types agree, and they have the same item count and set of object IDs, e.g. items A,A,B
        /// and A,B,B match.
        /// </summary>
        private static bool ActionsAreEqual(TrackTimeUserAction first, TrackTimeUserAction second)
        {
            return
                first == null
                ? second == null
                : second != null
                && !first.ID.Equals(second.ID)
                && first.WidgetType == second.WidgetType
                && first.Items.Length == second.Items.Length
                && new HashSet<Guid>(first.Items.Select(status => status.ObjectId))
                .SetEquals(second.Items.Select(status => status.ObjectId));
        }

        /// <summary>
        /// Looks up a localized string keyed by this class.
        /// </summary>
        private static string GetPageString(string id)
        {
            return GRM.GetString(typeof(AutoTimeTrackingService), id);
        }

        /// <summary>
        /// Activity type names compared with an item's TypeName when GetActivityType resolves
        /// dialog activity types.
        /// </summary>
        private static class SPSCiTypes
        {
            public const string Incident = "SPSActivityTypeIncident";
            public const string Ticket = "SPSActivityTypeTicket";
            public const string ServiceRequestType = "SPSActivityTypeServiceRequest";
            public const string TaskType = "SPSActivityTypeGroupTicket";
            public const string WorkItemType = "SPSActivityTypeBase";
            public const string ChangeRequestType = "SVMChangeRequestType";
        }
    }
}
