/*
 * Manages user-built dashboards, which are stored as navigation items: it creates, renames and
 * deletes them, and a modifiability check gates rename and delete. It also switches paired old and
 * new dashboard views on and off by flipping Enabled flags in table rows. It merges a user's
 * personal widget changes, kept as JSON in user storage, into the shared widget instances, and it
 * maintains the audiences and editors of dashboards and widgets. It also handles report e-mail
 * subscriptions and their license-based limit, and uploads a base64 data-URI report file before
 * e-mailing it. Most writes run inside a BizLogicSecurityContext scope and are followed by
 * clearing the navigation, action, audience or widget cache, so later reads see the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.DataLayer.Persistence;
using Valnonex.Email.Contracts.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Dashboard;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.Licensing;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Valnonex.StorageService.Contracts;
using Valnonex.StorageService.Contracts.DataContracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using talnerex.SPS.Utility;
using ConvertHelper = Valnonex.Common.ConvertHelper;

namespace Valnonex.Pandora.BizLogic.Dashboard
{
    public class DashboardService : IDashboardService
    {
        /// <summary>
        /// Update passes only these columns to UpdateNavigationItem, so renaming the Title is the
        /// only change a caller can make through Update.
        /// </summary>
        private static readonly string[] NavigationItemUpdateColumns =
        {
            "Title"
        };

        /// <summary>
        /// Descriptor id passed to the e-mail service by SendReport to choose the report e-mail.
        /// </summary>
        private static readonly Guid DashboardReportDescriptorId = Guid.Parse("200620af-acd4-c2f5-bb04-08dd056df551");
        /// <summary>
        /// Passed to storageService.GetProvider in SendReport to pick the storage and provider that
        /// the uploaded report file goes to.
        /// </summary>
        private static readonly Guid NavigationItemTypeId = Guid.Parse("7480d43f-a42f-e511-14a9-00248cfe5192");
        /// <summary>
        /// Set as the TypeId of the uploaded report file, while ObjectId carries the dashboard's
        /// own object id.
        /// </summary>
        private static readonly Guid StubDashboardTypeId = Guid.Parse("F21CE0A5-94BD-4835-B948-50FB470AB3BD");

        /// <summary>
        /// Localized message id used when SendReport receives no file content; the dashboard name
        /// is placed into the message's {0}.
        /// </summary>
        private static readonly Guid DashboardReportFileEmptyErrorMessageId =
            Guid.Parse("e8608c3d-8410-4a4a-adef-f139e3d7eea1");

        /// <summary>
        /// Localized message id used when the file content does not fit ImageBase64Template or
        /// yields an empty extension or payload.
        /// </summary>
        private static readonly Guid DashboardReportFileInvalidErrorMessageId =
            Guid.Parse("f66eeb18-b8d9-4c02-a974-1d25d063a883");

        /// <summary>
        /// Matches a data URI such as "data:image/png;base64,AAAA", capturing "png" as the
        /// extension and "AAAA" as the payload, with an optional "filename=...;" segment. The
        /// extension is letters only, so "image/svg+xml" fails to match, and the payload may not
        /// contain quotes or ')'.
        /// </summary>
        private static readonly Regex ImageBase64Template =
            new Regex(
                @"^data:[^/]+/(?<extension>[a-zA-Z]+);(?:filename=(?<fileName>[^;]+);)?base64,(?<base64>[^'""\)]+)$",
                RegexOptions.Compiled);


        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IDbProvider dbProvider;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly INavigationService navigationService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IUserStorageService userStorageService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IWidgetInstanceService widgetInstanceService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IObjectService objectService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IAudienceManager audienceManager;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly IWidgetInstanceRepository widgetInstanceRepository;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IEmailService emailService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IWidgetLocalization localization;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IStorageService storageService;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly IReportSubscriptionRepository reportSubscriptionRepository;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IPandoraUserProfile userProfile;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IActionService actionService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IGlobalConfiguration globalSettings;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly ILicenseService licenseService;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IConfigurationProvider configurationProvider;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly ILicenseProvider licenseProvider;
        [DebuggerBrowsable( DebuggerBrowsableState.Never )] private readonly IDependencyResolver resolver;

        /// <summary>
        /// Key is a navigation item id. The value gives the dashboard navigation item whose Enabled
        /// flag is set to newLook, plus action ids whose Enabled flag is set to the opposite. Most
        /// views appear as a pair: the old id enables the new item, and the new id maps to itself
        /// with false, which disables it again.
        /// </summary>
        private readonly Dictionary<Guid, (Guid xamlId, Guid[] actionsId, bool newLook)> _mapSwitchingBetweenOldNewDashboardLook;

        /// <summary>
        /// Stores the injected services and builds the fixed lookup used by SetUiLook; the map is
        /// rebuilt for every service instance.
        /// </summary>
        public DashboardService(
            [NotNull] IDbProvider dbProvider, 
            [NotNull] INavigationService navigationService,
            [NotNull] IUserStorageService userStorageService,
            [NotNull] IWidgetInstanceService widgetInstanceService,
            [NotNull] IObjectService objectService,
            [NotNull] IAudienceManager audienceManager,
            [NotNull] IWidgetInstanceRepository widgetInstanceRepository,
            [NotNull] IEmailService emailService,
            [NotNull] IWidgetLocalization localization,
            [NotNull] IStorageService storageService,
            [NotNull] IReportSubscriptionRepository reportSubscriptionRepository,
            [NotNull] IPandoraUserProfile userProfile,
            [NotNull] IActionService actionService,
            [NotNull] IGlobalConfiguration globalSettings,
            [NotNull] ILicenseService licenseService,
            [NotNull] IConfigurationProvider configurationProvider,
            [NotNull] ILicenseProvider licenseProvider,
            [NotNull] IDependencyResolver resolver)
        {
            this.dbProvider = dbProvider;
            this.navigationService = navigationService;
            this.userStorageService = userStorageService;
            this.widgetInstanceService = widgetInstanceService;
            this.objectService = objectService;
            this.audienceManager = audienceManager;
            this.widgetInstanceRepository = widgetInstanceRepository;
            this.emailService = emailService;
            this.localization = localization;
            this.storageService = storageService;
            this.reportSubscriptionRepository = reportSubscriptionRepository;
            this.userProfile = userProfile;
            this.actionService = actionService;
            this.globalSettings = globalSettings;
            this.licenseService = licenseService;
            this.configurationProvider = configurationProvider;
            this.licenseProvider = licenseProvider;
            this.resolver = resolver;

            // Guid naviId, Guid newDashboardXamlId, Guid[] actionsId, bool newLook

            _mapSwitchingBetweenOldNewDashboardLook = new Dictionary<Guid, (Guid, Guid[], bool)>()
            { // Moderne view
              { new Guid("c5810ace-8697-e611-dd86-60a44ca921d9"), (new Guid("6eef53e7-d354-ef11-6fa5-0050569004e4"), Array.Empty<Guid>(), true) },
              { new Guid("6eef53e7-d354-ef11-6fa5-0050569004e4"), (new Guid("6eef53e7-d354-ef11-6fa5-0050569004e4"), Array.Empty<Guid>(), false) },
              // HW&SW Managment dashboard
              { new Guid("e6052609-63aa-e611-d99b-bc5ff41a70c0"), (new Guid("629cc318-e254-ef11-6fa5-0050569004e4"), Array.Empty<Guid>(), true) },
              { new Guid("629cc318-e254-ef11-6fa5-0050569004e4"), (new Guid("629cc318-e254-ef11-6fa5-0050569004e4"), Array.Empty<Guid>(), false) },
              // Service Managment dashboard
              { new Guid("E84AE516-E955-E711-E680-005056AF34CA"), (new Guid("9C0747AC-25DF-EF11-51B1-005056907EB6"), Array.Empty<Guid>(), true) },
              { new Guid("9C0747AC-25DF-EF11-51B1-005056907EB6"), (new Guid("9C0747AC-25DF-EF11-51B1-005056907EB6"), Array.Empty<Guid>(), false) },
              // Managment Board dashboard
              { new Guid("E37B937B-D31D-E811-5B84-005056AF38A9"), (new Guid("8F25F8E3-20F5-EF11-4BB1-005056907EB6"), Array.Empty<Guid>(), true) },
              { new Guid("8F25F8E3-20F5-EF11-4BB1-005056907EB6"), (new Guid("8F25F8E3-20F5-EF11-4BB1-005056907EB6"), Array.Empty<Guid>(), false) },
              // Project Management dashboard
              { new Guid("9CB09715-03E7-E611-BB82-8C89A584D8DA"), (new Guid("A593D1BB-0CF9-EF11-4EB1-005056907EB6"), Array.Empty<Guid>(), true) },
              { new Guid("A593D1BB-0CF9-EF11-4EB1-005056907EB6"), (new Guid("A593D1BB-0CF9-EF11-4EB1-005056907EB6"), Array.Empty<Guid>(), false) },
              // My knowledge articles dashboard
              { new Guid("2725683b-a878-ea11-82bc-8c89a584d8da"), (new Guid("4a13d3cb-7523-f011-79a5-005056901f1a"), Array.Empty<Guid>(), true) },
              { new Guid("4a13d3cb-7523-f011-79a5-005056901f1a"), (new Guid("4a13d3cb-7523-f011-79a5-005056901f1a"), Array.Empty<Guid>(), false) },
              // myTask dashboard
              { new Guid("9c4678b8-5c13-e611-d980-005056af22ed"), (new Guid("a43a2fc4-4587-ef11-79a5-005056901f1a"), Array.Empty<Guid>(), true) },
              // Processes dashboard
              { new Guid("5cd5bdec-8181-e611-c480-005056af2bd5"), (new Guid("c5466d13-03d4-ef11-2a86-ec63d7895110"), new []{ new Guid("6eafc78e-5a44-e711-bd93-d43d7e57185c") }, true) },
              // Service Catalog
              { new Guid("39aebe2a-db08-e711-e79b-bc5ff41a70c0"), (new Guid("2dc73e31-5f6a-f011-b4be-010101010000"), Array.Empty<Guid>(), false) },
              // License Dashboard
              { new Guid("1cf2638d-a589-e811-519c-8c89a584d876"), (new Guid("423e6fbb-606a-f011-b4be-010101010000"), Array.Empty<Guid>(), false) },
              // Web Request Overview
              { new Guid("09bc7b35-f9b6-ea11-dfba-00505690c511"), (new Guid("888f3ae4-23e2-ef11-6f97-74782784dac1"), Array.Empty<Guid>(), true) },
              // Web Request Overview Old
              { new Guid("888f3ae4-23e2-ef11-6f97-74782784dac1"), (new Guid("888f3ae4-23e2-ef11-6f97-74782784dac1"), Array.Empty<Guid>(), false) },
              // RealEstate
              { new Guid("9ee90b2e-df06-eb11-40a6-2c6fc9364e44"), (new Guid("8535059f-eb3a-f011-188b-000c2921fb81"), Array.Empty<Guid>(), true) },
              // RealEstate Old
              { new Guid("8535059f-eb3a-f011-188b-000c2921fb81"), (new Guid("8535059f-eb3a-f011-188b-000c2921fb81"), Array.Empty<Guid>(), false) },
            };
        }

        /// <summary>
        /// Ids not in the map are ignored silently. The navigation cache is cleared only when the
        /// dashboard's Enabled flag actually changed, while the actions are still processed in that
        /// case.
        /// </summary>
        public void SetUiLook(Guid navigationId)
        {
            if (!_mapSwitchingBetweenOldNewDashboardLook.TryGetValue(navigationId, out var dashboardInfo))
            {
                return;
            }

            if (ActivateDashboard(dashboardInfo.xamlId, dashboardInfo.newLook))
            {
                navigationService.ClearCache();
            }

            // Actions move opposite to the dashboard. For the one entry that lists an action,
            // switching to the new look enables its dashboard item and disables that action.
            ActivateActions(dashboardInfo.actionsId, !dashboardInfo.newLook);
        }

        private bool ActivateDashboard(Guid dashboardId, bool activate) => ActivateItem("PDRNavigationItemClassBase", dashboardId, activate);

        /// <summary>
        /// The action cache is cleared once, and only if at least one action row changed; an empty
        /// array does nothing.
        /// </summary>
        private void ActivateActions(Guid[] actionsId, bool activate)
        {
            bool activated = false;
            foreach (var id in actionsId)
            {
                if (ActivateItem("PDRActionClassBase", id, activate))
                {
                    activated = true;
                }
            }

            if (activated)
            {
                actionService.ClearCache();
            }
        }

        /// <summary>
        /// Returns true only when exactly one row has this ID and its Enabled value differs from
        /// the requested state. A missing row, duplicate rows or an already matching value return
        /// false without writing, which lets callers skip clearing caches.
        /// </summary>
        private bool ActivateItem(string tableName, Guid itemId, bool activate)
        {
            using (new BizLogicSecurityContext())
            {
                // The read and the update both run inside the same security context scope, so the
                // row is checked and written under the same rights.
                DataRowCollection dataRow = dbProvider.GetData(tableName, "Enabled", $"ID='{itemId}'").Rows;
                if (dataRow.Count != 1 || activate == ConvertHelper.ParseBool(dataRow[0][0]))
                {
                    return false;
                }

                int convertedActivate = activate ? 1 : 0;
                // Writes Enabled as 1 or 0 through an update expression for the same ID filter
                // used in the read.
                dbProvider.Update(tableName, "Enabled", $"{convertedActivate} as Enabled", $"ID='{itemId}'");
                return true;
            }
        }

        /// <summary>
        /// Returns the newly generated ObjectId, not the id that objectService.Add gives back;
        /// callers must treat the result as the object id.
        /// </summary>
        public Guid Create( DashboardCreateRequest data )
        {
            // Finds the highest Position among siblings with the same ParentId and appends after
            // it. With siblings at 1, 2 and 5 the new item gets 6; with no siblings, 0 + 1 gives
            // 1.
            int lastPosition = navigationService.GetRawNavigation( null, true, true ).Cast<NavigationItemInfo>()
                .Where( n => n.Parent == data.ParentId ).OrderBy( n => n.Position ).LastOrDefault()?.Position ?? 0;
            Guid objectId = Guid.NewGuid();

            // The anonymous object is serialized to JSON and read back as a JsonDataSet keyed by
            // the class name, the shape objectService.Add expects for the type.
            var navigationItem = new
            {
                PDRNavigationItemClassBase = new
                {
                    // bug31250: need to pass in the ObjectId, as this is not done by the objecthandler if it
                    // is created by a type that doesn't have the object concept (like PDRNaviationItemClassBase) anymore
                    ObjectId = objectId,
                    ImplementationType = "dashboard",
                    Parent = data.ParentId,
                    Position = lastPosition + 1,
                    NavigationViewType = 1,
                    StructureType = "W",
                    Title = data.Title
                }
            };

            Guid pandoraId;

            using (new BizLogicSecurityContext())
            {
                // The add and the audience update share one security scope. The new dashboard
                // starts visible only to the current user, with StrictAdminControl set.
                pandoraId = objectService.Add( "PDRNavigationItemType", JsonExtensions.ToJson( navigationItem ).FromJson<JsonDataSet>() );
                audienceManager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { pandoraId }, Audience = new AudienceInfo { Users = new[] { userProfile.UserId }, StrictAdminControl = true } });
            }

            // Cleared after the scope so the next navigation read includes the new item.
            navigationService.ClearCache();
            return objectId;
        }

        /// <summary>
        /// The row must carry an ID column holding a Guid of an item that TryGetModifiable accepts.
        /// Otherwise the same permission exception is thrown, whether the id is missing, malformed,
        /// unknown or not modifiable.
        /// </summary>
        public void Update( JsonDataRow navigationData )
        {
            var idValue = navigationData.Row.Table.Columns.Contains("ID") ? navigationData.Row["ID"] : null;
            if (!Guid.TryParse(idValue?.ToString(), out var navigationId) ||
                !TryGetModifiable(navigationId, out var navigationItem) ||
                !navigationItem.ImplementationType.Equals("W", StringComparison.OrdinalIgnoreCase))
            {
                throw new PandoraException("NoUpdatePermissions", "You do not have permission to update this dashboard.");
            }

            navigationService.UpdateNavigationItem( navigationData, NavigationItemUpdateColumns );
        }

        /// <summary>
        /// Widget instances are deleted before the navigation object, both under elevated context,
        /// after the modifiability check has run with the caller's rights.
        /// </summary>
        public void Delete( Guid navigationId )
        {
            if (!TryGetModifiable(navigationId, out var navigationItem))
            {
                throw new PandoraException("NoDeletePermissions", "You do not have permission to delete this dashboard/report.");
            }

            using ( new BizLogicSecurityContext() )
            {
                widgetInstanceService.DeleteByNavigationId( navigationId );
                objectService.Delete( "PDRNavigationItemType", navigationItem.ObjectId );
            }

            navigationService.ClearCache();
        }

        /// <summary>
        /// Looks the id up in the raw navigation list. It returns false with a null item when the
        /// id is unknown, when ImplementationType is not "W" (case-insensitive), or when the
        /// navigation service denies modification of the item's ObjectId.
        /// </summary>
        private bool TryGetModifiable( Guid navigationId, out NavigationItemBase navigationItem )
        {
            navigationItem = navigationService.GetRawNavigation( null, true, true ).FirstOrDefault( n => n.Id == navigationId );
            if ( navigationItem != null && ( !navigationItem.ImplementationType.Equals( "W", StringComparison.OrdinalIgnoreCase ) || !navigationService.CanBeModified( navigationItem.ObjectId ) ) )
            {
                // Do not allow to change navigation items with different implementation type or without access
                navigationItem = null;
            }

            return navigationItem != null;
        }

        /// <summary>
        /// Reads the current user's stored personalization at
        /// dashboards.&lt;navigationId&gt;.widgets. It writes each widget's personal settings into
        /// the shared instance, then deletes that dashboard's personalization. If the widgets node
        /// is missing or empty, nothing is written and the personalization is kept.
        /// </summary>
        public void Publish(Guid navigationId)
        {
            var jsonPersonalizationDashboard = GetPersonalizationDashboards();
            // SelectToken paths are case-sensitive and the id is formatted in lowercase, so a
            // personalization stored under an uppercase key is not found here.
            var personalizationWidgets = jsonPersonalizationDashboard?.SelectToken($"dashboards.{navigationId}")?.SelectToken("widgets");
            if (personalizationWidgets == null || personalizationWidgets.Any() == false)
            {
                return;
            }

            foreach (var widget in personalizationWidgets)
            {
                // Skips entries that are not a property named by a Guid or whose value is not a
                // JSON object.
                if (!(widget is JProperty widgetProperty) ||
                    !Guid.TryParse(widgetProperty.Name, out Guid widgetId)  ||
                    !(widget.First is JObject expression))
                {
                    continue;
                }

                var systemCustomization = widgetInstanceService.Get(widgetId);
                // When the widget already has a shared customization, the personal object is
                // merged into it. Personal property values replace shared ones, and under
                // Json.NET's default merge settings arrays are concatenated. Without a shared
                // customization, the personal object is stored as it is.
                if (!string.IsNullOrEmpty(systemCustomization?.Customization))
                {
                    var currentCustomization = (JObject)JsonConvert.DeserializeObject(systemCustomization.Customization);
                    currentCustomization?.Merge(expression);
                    expression = currentCustomization;
                }
                widgetInstanceRepository.UpdateCustomization(widgetId, JsonConvert.SerializeObject(expression, Formatting.None));
            }

            // The already loaded JSON is passed on, so RemovePersonalization edits and saves this
            // same object instead of reading storage again.
            RemovePersonalization(navigationId, jsonPersonalizationDashboard);
            widgetInstanceService.ResetCache();
        }

        /// <summary>
        /// Sets Customization to null on every widget instance row of this navigation item in one
        /// update, then resets the widget cache so the cleared values are read.
        /// </summary>
        public void RemoveCustomization(Guid navigationId)
        {
            dbProvider.Update("PDRWidgetInstanceClass", "Customization",  "Null As Customization",
                $"NavigationItem = '{navigationId}'");
            widgetInstanceService.ResetCache();
        }

        public void RemovePersonalization(Guid navigationId)
        {
            RemovePersonalization(navigationId, null);
        }

        /// <summary>
        /// Monthly subscriptions are only counted. Weekly and bi-weekly ones are grouped together
        /// by (RecurrenceDay, WeekFrequency): three weekly and one bi-weekly subscription with the
        /// same day and frequency form one entry with SubscriptionsCount 4.
        /// </summary>
        public SubscriptionLimitInfo GetSubscriptionLimitInfo()
        {
            var subscriptions = GetSubscriptions();
            return new SubscriptionLimitInfo
            {
                Limit = GetReportSubscriptionLimit(),
                CurrentMonthly = subscriptions.Count(s => s.Recurrence == ReportSubscriptionInterval.Monthly),
                CurrentWeekly = subscriptions
                    .Where(s => s.Recurrence == ReportSubscriptionInterval.Weekly || s.Recurrence == ReportSubscriptionInterval.BiWeekly)
                    .GroupBy(s => (s.RecurrenceDay, s.WeekFrequency))
                    .Select(g => new WeekSubscriptionInfo
                    {
                        DayNumber = g.Key.RecurrenceDay,
                        SubscriptionsCount = g.Count(),
                        FrequencyPattern = (FrequencyPattern)g.Key.WeekFrequency
                    })
                    .ToArray()
            };
        }

        public ReportSubscriptionData[] GetSubscriptions() => reportSubscriptionRepository.GetAll();

        /// <summary>
        /// Returns 0 without the report e-mail subscription license. An InstallationType of 0, or a
        /// missing one, which defaults to 0, uses the global per-day limit. Otherwise it returns
        /// the summed certificate counts plus 100, so certificates of 50 and 25 give 175 and no
        /// certificates give 100.
        /// </summary>
        public int GetReportSubscriptionLimit()
        {
            if (!licenseProvider.IsLicensed("M42ReportEmailSubscription"))
            {
                return 0;
            }

            var isSaaSMachine = configurationProvider.GetInt("Valnonex.InstallationType", 0) == 0;
            if (isSaaSMachine)
            {
                return globalSettings.General.SubscriptionsPerDayLimit;
            }

            var count = licenseService.GetCertificates()
                .Where(c => c.Product == "M42ReportEmailSubscription")
                .Sum(c => c.Count);
            return count + 100;
        }

        /// <summary>
        /// Loads the personalization when none is given. It returns without saving if there is no
        /// "dashboards" object, and otherwise removes the matching dashboard key
        /// case-insensitively. The whole JSON is written back even when no key matched.
        /// </summary>
        private void RemovePersonalization(Guid navigationId, JObject jPersonalizationDashboards)
        {
            jPersonalizationDashboards = jPersonalizationDashboards ?? GetPersonalizationDashboards();

            const string key = DashboardsKey;
            var dashboards = jPersonalizationDashboards?.SelectToken("dashboards");
            if (!(dashboards is JObject jDashboards))
            {
                return;
            }

            var jDashboard = jDashboards.Property(navigationId.ToString(), StringComparison.OrdinalIgnoreCase);
            jDashboard?.Remove();

            userStorageService.SetData(key, JsonConvert.SerializeObject(jPersonalizationDashboards, Formatting.None));
        }

        /// <summary>
        /// Returns null when nothing is stored for the user or when the stored JSON is not an
        /// object, so callers treat both as having no personalization.
        /// </summary>
        private JObject GetPersonalizationDashboards()
        {
            const string key = DashboardsKey;
            var strUserDashboards = userStorageService.GetData(key);
            return string.IsNullOrWhiteSpace(strUserDashboards) ? null : JsonConvert.DeserializeObject(strUserDashboards) as JObject;
        }

        /// <summary>
        /// User storage key under which each user's dashboard personalization JSON is kept.
        /// </summary>
        private const string DashboardsKey = "dashboardsKey";

        /// <summary>
        /// Decides by kind: an id that resolves to a widget instance is checked by the widget
        /// service, and any other id is checked as a navigation item.
        /// </summary>
        public bool CanBeModified(Guid objectId)
        {
            var widget = widgetInstanceService.Get(objectId);
            return widget == null ? navigationService.CanBeModified(objectId) : widgetInstanceService.CanBeModified(objectId);
        }

        /// <summary>
        /// Does nothing if the object has no existing audience. Otherwise Unrestricted, Roles and
        /// Users are replaced by the request's values, not merged; only the owning dashboard and
        /// shared instances are widened.
        /// </summary>
        public void UpdateAudience( DashboardAudienceInfo audienceInfo )
        {
            Guid[] objectId = { audienceInfo.ObjectId };

            if ( !audienceManager.GetAudience( objectId ).TryGetValue( audienceInfo.ObjectId, out var audience ) )
            {
                return;
            }

            audience.Unrestricted = audienceInfo.Unrestricted;
            audience.Roles = audienceInfo.Roles;
            audience.Users = audienceInfo.Users;

            // For a widget instance, the dashboard holding it is widened so the widget's audience
            // can reach it, but only when that dashboard has a non-empty Owner. Editors are then
            // set on the widget; for any other object they are set on the navigation item.
            var instance = widgetInstanceService.Get(audienceInfo.ObjectId);
            if (instance != null)
            {
                var dashboard = navigationService.GetRawNavigation(null, false, false)
                    .Cast<NavigationItemData>()
                    .FirstOrDefault(n => n.Id == instance.NavigationItem && n.Owner != null && n.Owner != Guid.Empty);
                if (dashboard != null)
                {
                    ExtendNavigationItemAudience(dashboard.ObjectId, audienceInfo);
                }
                widgetInstanceService.SetEditors(audienceInfo.ObjectId, audienceInfo.Editors);
            }
            else
            {
                navigationService.SetEditors(audienceInfo.ObjectId, audienceInfo.Editors);
            }

            using ( new BizLogicSecurityContext() )
            {
                // The audience write runs under elevated context, after the editors were already
                // set without it.
                audienceManager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = objectId, Audience = audience });
            }

            audienceManager.RemoveObjectsFromCache(objectId);
            navigationService.ClearCache();

            // Publish merges the current user's personalization for navigation id audienceInfo.Id
            // into the shared widgets and is skipped when that id is empty.
            if ( audienceInfo.PublishInstances && audienceInfo.Id != Guid.Empty )
            {
                Publish(audienceInfo.Id);
            }

            if ( audienceInfo.ShareInstances )
            {
                ShareInstances( audienceInfo );
            }
        }

        /// <summary>
        /// Only widens the dashboard's audience. Unrestricted is set but never cleared, and roles
        /// and users are unioned without duplicates: roles {A} plus widget roles {A, B} give {A,
        /// B}. Nothing happens if the dashboard has no audience entry.
        /// </summary>
        private void ExtendNavigationItemAudience(Guid dashboardObjectId, DashboardAudienceInfo audienceInfo)
        {
            if (!audienceManager.GetAudience(new[] { dashboardObjectId }).TryGetValue(dashboardObjectId, out var dashboardAudience))
            {
                return;
            }

            if (audienceInfo.Unrestricted)
            {
                dashboardAudience.Unrestricted = true;
            }
            else
            {
                // A null Roles or Users in the request is treated as empty; the dashboard's own
                // lists are assumed non-null.
                dashboardAudience.Roles = dashboardAudience.Roles.Concat(audienceInfo.Roles ?? Array.Empty<Guid>()).Distinct().ToArray();
                dashboardAudience.Users = dashboardAudience.Users.Concat(audienceInfo.Users ?? Array.Empty<Guid>()).Distinct().ToArray();
            }

            using ( new BizLogicSecurityContext() )
            {
                audienceManager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { dashboardObjectId }, Audience = dashboardAudience });
            }
        }

        /// <summary>
        /// Finds navigation items whose Expression-ObjectId equals the object id through an
        /// unsecured read and uses only the first id found. If none is found it returns without
        /// changes.
        /// </summary>
        private void ShareInstances( DashboardAudienceInfo audienceInfo )
        {
            var navigationIds = dbProvider.GetUnsecureData( "PDRNavigationItemClassBase", "ID",
                $"[Expression-ObjectId] = '{audienceInfo.ObjectId}'",
                r => r.Field<Guid>( "ID" ) );

            if ( navigationIds.Length == 0 )
            {
                return;
            }

            // Only instances that have an Id are included; the current user's admin flag is passed
            // on to the instance lookup.
            var objectsId = widgetInstanceService
                .GetByNavigationId( navigationIds[0], userProfile.IsAdmin )
                .Where( wi => wi.Id.HasValue ).Select( wi => wi.Id.Value ).ToArray();

            using ( new BizLogicSecurityContext() )
            {
                foreach ( var item in audienceManager.GetAudience( objectsId ) )
                {
                    var audience = item.Value;
                    // Unlike roles and users, Unrestricted is overwritten, so sharing with
                    // Unrestricted false makes a previously unrestricted instance restricted.
                    audience.Unrestricted = audienceInfo.Unrestricted;
                    audience.Roles = audience.Roles.Union( audienceInfo.Roles ?? Array.Empty<Guid>() ).ToArray();
                    audience.Users = audience.Users.Union( audienceInfo.Users ?? Array.Empty<Guid>() ).ToArray();

                    var id = item.Key;
                    audienceManager.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { id }, Audience = audience });
                    // Editors are replaced with the request's list on every instance that has an
                    // audience entry.
                    widgetInstanceService.SetEditors(id, audienceInfo.Editors);
                }
            }

            // Evicts every collected instance id from the audience cache, including ids that had
            // no audience entry and were not updated.
            audienceManager.RemoveObjectsFromCache( objectsId );
        }

        /// <summary>
        /// The Owner is always overwritten with the current user, whatever the caller supplied,
        /// before the add runs in a security context resolved from the container.
        /// </summary>
        public void Subscribe(ReportSubscriptionData subscriptionInfo)
        {
            subscriptionInfo.Owner = userProfile.UserId;
            using ( resolver.Get<IBizLogicSecurityContext>() )
            {
                reportSubscriptionRepository.AddSubscription( subscriptionInfo );
            }
        }

        public void Unsubscribe(Guid subscriptionId)
        {
            using ( resolver.Get<IBizLogicSecurityContext>() )
            {
                // The current user's id is passed with the subscription id, while
                // RemoveSubscription passes only the subscription id.
                reportSubscriptionRepository.Unsubscribe( subscriptionId, userProfile.UserId );
            }
        }

        public void RemoveSubscription(Guid subscriptionId)
        {
            using ( resolver.Get<IBizLogicSecurityContext>() )
            {
                reportSubscriptionRepository.RemoveSubscription( subscriptionId );
            }
        }

        /// <summary>
        /// Checks the input in order: an empty payload gives the empty-file message, and a
        /// non-matching or partly empty data URI gives the invalid-file message. Payload text that
        /// is not valid base64 makes Convert.FromBase64String throw a FormatException. Upload,
        /// finish and e-mail then run in one security scope.
        /// </summary>
        public void SendReport( DashboardReportSendInfo sendInfo )
        {
            if (sendInfo == null) throw new ArgumentNullException(nameof(sendInfo));

            if (string.IsNullOrWhiteSpace(sendInfo.FileBase64))
            {
                throw new PandoraException( string.Format(
                    localization.GetLocalString( DashboardReportFileEmptyErrorMessageId ),
                    sendInfo.DashboardName ) );
            }

            var matches = ImageBase64Template.Match( sendInfo.FileBase64 );
            if ( matches.Success == false )
            {
                throw new PandoraException(string.Format(
                    localization.GetLocalString( DashboardReportFileInvalidErrorMessageId ),
                    sendInfo.DashboardName));
            }

            string extension = matches.Groups["extension"]?.Value;
            string semiBase64 = matches.Groups["base64"]?.Value;

            if (string.IsNullOrWhiteSpace(extension) || string.IsNullOrWhiteSpace(semiBase64))
            {
                throw new PandoraException(string.Format(
                    localization.GetLocalString(DashboardReportFileInvalidErrorMessageId),
                    sendInfo.DashboardName));
            }

            var bytes = Convert.FromBase64String( semiBase64 );

            using ( new BizLogicSecurityContext() )
            {
                var provider = storageService.GetProvider( NavigationItemTypeId );
                Guid fileIdentifier = Guid.NewGuid();
                storageService.Upload(
                    new StorageFileInfo
                    {
                        ObjectId = sendInfo.DashboardObjectId,
                        TypeId = StubDashboardTypeId,
                        StorageId = provider.StorageId,
                        ProviderId = provider.ProviderId,
                        Name = "Dashboard" + Regex.Replace(sendInfo.DashboardName, "[^a-zA-Z]", "") + "Report." + extension,
                        Size = bytes.Length,
                        UniqueFileId = fileIdentifier,
                        FileId = Guid.NewGuid()
                    },
                    new MemoryStream( bytes ) { Position = 0 } );
                    
                // The upload is finished under the UniqueFileId before the e-mail refers to that
                // same id in FileIds; the separate FileId is not used again.
                storageService.FinishUploading( fileIdentifier );

                // Subject and Body are passed through the HTML sanitizer before they go into the
                // template parameters; a null Signature is sent as Guid.Empty.
                emailService.SendEmail( new Email.Contracts.DataContracts.EmailDescriptorSendInfo
                {
                    To = sendInfo.To,
                    DescriptorId = DashboardReportDescriptorId,

                    Parameters = new Dictionary<string, object>( 2 )
                    {
                        {"Subject", HtmlSanitizer.SanitizeHtml(sendInfo.Subject)},
                        {"Body", HtmlSanitizer.SanitizeHtml(sendInfo.Body)},
                    },

                    FileIds = new[] { fileIdentifier },
                    Signature = sendInfo.Signature ?? Guid.Empty
                } );
            }
        
        }
    }
}
