/*
 * Reads workspace records and moves activity objects from one workspace to another. Every
 * workspace lookup goes through the private GetWorkspaces(string), which runs a filter expression
 * against the workspace class and builds one WorkspaceInfo per row. MoveToWorkspace loads each
 * object and changes its category. It then recomputes the SLA, OLA, recipient role and escalation
 * fields in place and hands the object to AddJournalEntries, which saves it and writes the journal
 * entries. The user's current workspace comes from a request header. Its DefaultRole is used only
 * when neither the SLA nor the category yields a role.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.BizLogic.Common.Journal;
using Valnonex.Common.Html;
using Valnonex.Contracts.Platform;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using talnerex.ServiceManager.Common.Config;
using talnerex.ServiceManager.Common.DataContracts;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Valnonex.WebApi.Contracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.ServiceManager.BizLogic.Utility;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class WorkspaceService : IWorkspaceService
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly ILog _log;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IDbProvider _dbProvider;
        /// <summary>
        /// May be null, since the constructor defaults it; GetUserCurrentWorkspace then returns
        /// null.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IRequestPropertiesProvider _requestPropertiesProvider;
        /// <summary>
        /// Class name queried for workspace rows, both for the main columns and for the
        /// per-workspace category and role lists.
        /// </summary>
        private const string _workspaceClass = "ESMWorkspaceClassBase";
        private const string _workspaceHeaderIdentifier = "mx-user-current-workspace";

        public WorkspaceService(ILog log, IDbProvider dbProvider, IRequestPropertiesProvider requestProvider = null)
        {
            _log = log;
            _dbProvider = dbProvider;
            _requestPropertiesProvider = requestProvider;
        }

        /// <summary>
        /// Re-read from global configuration on every access rather than stored in a field.
        /// </summary>
        private static bool IsWorkspaceEnabled => GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.EnableWorkspaces;

        public WorkspaceInfo[] GetWorkspaces(Guid userId, bool loadAll = false)
        {
            // An empty user ID is rejected even when loadAll is true, although that path never
            // uses the ID.
            if (userId == Guid.Empty)
            {
                throw new ArgumentException("userID is empty");
            }

            using (new SpsBizLogicSecurityContext())
            {
                // 1=1 matches every row, so loadAll returns all workspaces regardless of
                // visibility.
                var whereExpression = "1=1";

                if (!loadAll)
                {
                    // Otherwise a workspace is returned when its Visibility is 1, or when it is 2
                    // and the user either manages or is a member of one of its roles.
                    whereExpression = $"Visibility = 1 OR (Visibility = 2 AND (Roles.ManagedBy = '{userId}' OR Roles.Members.ID = '{userId}'))";
                }

                return GetWorkspaces(whereExpression);
            }
        }

        public WorkspaceInfo GetUserCurrentWorkspace()
        {
            // Checked before the header is read, so with workspaces disabled no header access or
            // query takes place.
            if (!IsWorkspaceEnabled)
            {
                return null;
            }

            string workspaceId;

            try
            {
            // With no provider the null-conditional gives null, which falls through to the null
            // result below.
            workspaceId = _requestPropertiesProvider?.GetHeader(_workspaceHeaderIdentifier);
            }
            catch (NotImplementedException)
            {
                return null;
            }
            catch (Exception e)
            {
                _log.Warning("Cannot get user's current workspace from the request headers.", e);
                return null;
            }

            // The header must parse as a GUID. A value such as "abc" fails TryParse and gives
            // null, and a valid GUID with no matching row also gives null through FirstOrDefault.
            return workspaceId != null && Guid.TryParse(workspaceId, out var workspaceGuid) ? GetWorkspaces($"ID = '{workspaceGuid}'")?.FirstOrDefault() : null;
        }

        public WorkspaceInfo GetWorkspaceById(Guid id)
        {
            // The empty check runs before the enabled check, so an empty ID throws even when
            // workspaces are disabled.
            if (id == Guid.Empty)
            {
                throw new ArgumentException("ID is empty");
            }

            using (new SpsBizLogicSecurityContext())
            {
                // Disabled workspaces give null rather than an error; AddJournalEntries turns that
                // null into an empty title.
                if (!IsWorkspaceEnabled)
                {
                    return null;
                }

                return GetWorkspaces($"ID = '{id}'")?.FirstOrDefault();
            }
        }

        public void MoveToWorkspace(MoveToWorkspaceRequest info)
        {
            if (info == null)
            {
                throw new ArgumentException("Invalid info");
            }

            using (new SpsBizLogicSecurityContext())
            {
                // Each object is changed in memory and saved separately; the field changes below
                // are persisted only when AddJournalEntries calls Update.
                foreach (var objectId in info.ObjectIds)
                {
                    // Get ticket activity object
                    var type = DataHelper.GetTypeId(objectId);
                    var spsObject = ObjectRequest.GetSPSObject(type, objectId);

                    if (spsObject == null)
                    {
                        return;
                    }

                    var activityClassBase = spsObject["SPSActivityClassBase"];

                    // Clear fields which depend on old workspace
                    activityClassBase["Recipient"] = DBNull.Value;
                    // The category is captured before it is overwritten, so the workspace the
                    // object is leaving can be found later.
                    var oldCategory = activityClassBase.Field<Guid>("Category");

                    // Assign ticket to the new workspace
                    if (info.Category != Guid.Empty)
                    {
                        activityClassBase["Category"] = info.Category;
                    }

                    // Re-calculate SLA
                    var slaToSet = GetTightestSla(spsObject);
                    activityClassBase["SLA"] = slaToSet != Guid.Empty ? slaToSet : DBNull.Value;
                    activityClassBase["OLA"] = DBNull.Value;

                    activityClassBase["OlaStartDate"] = DBNull.Value;
                    activityClassBase["OlaPausedMinutes"] = 0;
                    activityClassBase["OlaReactionPoint"] = DBNull.Value;
                    activityClassBase["OlaSolutionPoint"] = DBNull.Value;

                    // Re-calculate responsible role
                    var roleToSet = Guid.Empty;
                    // Role resolution order is the SLA's FulfillmentResponsibleRole, then the
                    // target category's DefaultRecipientRole, then GetRoleId's fallbacks. A null
                    // FulfillmentResponsibleRole maps to Guid.Empty, which lets the next source
                    // apply.
                    if (slaToSet != Guid.Empty)
                    {
                        // Get responsible role from SLA
                        roleToSet = _dbProvider.GetData("SVCServiceLevelAgreementClassBase", "FulfillmentResponsibleRole", $"ID = '{slaToSet}'",
                                row => row.Field<Guid?>("FulfillmentResponsibleRole") ?? Guid.Empty)
                            .FirstOrDefault();
                    }

                    // The category lookup uses the requested category, not the value now stored on
                    // the object.
                    var (parentCategory, defaultRecipientRole) = GetCategoryInfo(info.Category);
                    if (roleToSet == Guid.Empty)
                    {
                        // Get responsible role from category
                        roleToSet = defaultRecipientRole != Guid.Empty ? defaultRecipientRole : GetRoleId(parentCategory, spsObject.TypeID);
                    }

                    activityClassBase["RecipientRole"] = roleToSet != Guid.Empty ? roleToSet : DBNull.Value;

                    //Re-calculate escalation points
                    var activityState = spsObject["SPSCommonClassBase"].Field<int?>("State");
                    // True only when EscalationStopped is exactly 0; a null value defaults to -1,
                    // which gives false.
                    var stopEscalationIfOlaExists = activityClassBase.Field<int?>("EscalationStopped").GetValueOrDefault(-1) == 0;

                    // Escalation points are recalculated for any unfinished object, and for a
                    // finished one only when EscalationStopped is 0. For example, a finished
                    // object with a null EscalationStopped keeps its old ReactionPoint and
                    // SolutionPoint.
                    if (activityState != (int)ERequestState.Finished || stopEscalationIfOlaExists)
                    {
                        // With no SLA, both points are cleared instead of being calculated.
                        if (slaToSet == Guid.Empty)
                        {
                            activityClassBase["ReactionPoint"] = DBNull.Value;
                            activityClassBase["SolutionPoint"] = DBNull.Value;
                        }
                        else
                        {
                            ActivityCommon.SetEscalationPoints(spsObject, EscalationCalculations.All);
                        }
                    }

                    // This is the workspace of the category the object held before the move;
                    // AddJournalEntries records its title as the "old" parameter.
                    var newWorkspace = ActivityCommon.GetWorkspaceFromCategory(oldCategory);

                    // Create journal entries
                    AddJournalEntries(spsObject, info, newWorkspace);

                    // Notify responsible?
                    if ((int)activityClassBase["NotifyResponsible"] == 1)
                    {
                        // Reached only after AddJournalEntries has saved the object.
                        // NotifyResponsible must hold an int, and only the value 1 raises the move
                        // event.
                        ComplianseRuleHelper.RaiseCREvent(
                            SVMConst.CR_Ticket_Move_To_Workspace,
                            new talnerex.SPS.Contracts.ServiceManager.DataContracts.ObjectDescriptor(spsObject.ObjectID, spsObject.TypeID));
                    }
                }
            }
        }

        public bool WorkspacesEnabled()
        {
            return IsWorkspaceEnabled;
        }

        /// <summary>
        /// whereExpression is passed to the data provider together with the fixed column list for
        /// the workspace class.
        /// </summary>
        private WorkspaceInfo[] GetWorkspaces(string whereExpression)
        {
            using (new SpsBizLogicSecurityContext())
            {
                var selectColumns = "ID, CreatedDate, Title, Description, Creator, Icon, Type, Activated, Visibility, "
                                    + "DefaultCategory, DefaultRole, DefaultChangeTemplate, DefaultSender";

                // Each returned row triggers two further queries, one for category IDs and one for
                // role IDs, both filtered by that workspace's ID. Null IDs in those results become
                // Guid.Empty, and Activated is true only for the value 1.
                return _dbProvider.GetData(_workspaceClass, selectColumns, whereExpression,
                    row => new WorkspaceInfo
                    {
                        ID = row.Field<Guid>("ID"),
                        CreatedDate = row.Field<DateTime>("CreatedDate"),
                        Title = row.Field<string>("Title"),
                        Description = row.Field<string>("Description"),
                        Type = (WorkspaceType)row.Field<int>("Type"),
                        Visibility = (WorkspaceVisibility)row.Field<int>("Visibility"),
                        Icon = row.Field<string>("Icon"),
                        Creator = row.Field<Guid>("Creator"),
                        Activated = row.Field<int>("Activated") == 1,
                        Categories = _dbProvider.GetData(_workspaceClass, "Categories.ID as CategoryId",
                            string.Format("ID='{0}'", row.Field<Guid>("ID")), c => c.Field<Guid?>("CategoryId") ?? Guid.Empty),
                        Roles = _dbProvider.GetData(_workspaceClass, "Roles.ID as RoleId",
                            string.Format("ID='{0}'", row.Field<Guid>("ID")), e => e.Field<Guid?>("RoleId") ?? Guid.Empty),
                        DefaultCategory = row.Field<Guid?>("DefaultCategory") ?? Guid.Empty,
                        DefaultRole = row.Field<Guid?>("DefaultRole") ?? Guid.Empty,
                        DefaultChangeTemplate = row.Field<Guid?>("DefaultChangeTemplate") ?? Guid.Empty,
                        DefaultSender = row.Field<string>("DefaultSender")
                    });
            }
        }

        private (Guid parent, Guid defaultRecipientRole) GetCategoryInfo(Guid categoryId)
        {
            // Only the first matching row is used. No rows gives (Guid.Empty, Guid.Empty), and
            // null columns also map to Guid.Empty.
            var rows = _dbProvider.GetData("SPSScCategoryClassBase", "Parent, DefaultRecipientRole", $"ID = '{categoryId}'").Rows;

            return rows != null && rows.Count > 0
                ? (rows[0].Field<Guid?>("Parent") ?? Guid.Empty, rows[0].Field<Guid?>("DefaultRecipientRole") ?? Guid.Empty) 
                : (Guid.Empty, Guid.Empty);
        }

        /// <summary>
        /// Builds a TicketInfo from the object's activity row and returns the first SLA that
        /// GetSuitableSLAsForTicket lists, or Guid.Empty when it lists none.
        /// </summary>
        private Guid GetTightestSla(SPSObject spsObject)
        {
            var coreRow = spsObject["SPSActivityClassBase"];

            var ticketInfo = new TicketInfo
            {
                TicketType = ActivityCommon.GetTicketTypeFromTypeId(spsObject.TypeID) ?? throw new ApplicationException("Cannot find ticket type"),
                Priority = (int)coreRow["Priority"],
                Category = (Guid)coreRow["Category"],
                CreatedDate = DateTime.UtcNow
            };

            // The is Guid check skips a DBNull Service without a cast failure.
            if (coreRow["Service"] is Guid)
            {
                ticketInfo.Service = (Guid)coreRow["Service"];
            }

            // For incidents the affected fields take precedence: AssetAffected overwrites Asset
            // when both are set, and ServiceAffected overwrites the service read above.
            if (ticketInfo.TicketType == TicketType.Incident)
            {
                var asset = spsObject["SPSActivityClassIncident"].Field<Guid?>("Asset") ?? Guid.Empty;
                if (asset != Guid.Empty)
                {
                    ticketInfo.Asset = asset;
                }

                var assetAffected = spsObject["SPSActivityClassIncident"].Field<Guid?>("AssetAffected") ?? Guid.Empty;
                if (assetAffected != Guid.Empty)
                {
                    ticketInfo.Asset = assetAffected;
                }

                var serviceAffected = spsObject["SPSActivityClassIncident"].Field<Guid?>("ServiceAffected") ?? Guid.Empty;
                if (serviceAffected != Guid.Empty)
                {
                    ticketInfo.Service = serviceAffected;
                }
            }

            var availableSLAs = ServiceLevelAgreement.GetSuitableSLAsForTicket(ticketInfo);

            var suitableSlas = availableSLAs.Items.ToArray();

            return suitableSlas.Length != 0 ? suitableSlas[0] : Guid.Empty;
        }

        private Guid GetRoleId(Guid parentCategory, Guid ticketTypeId)
        {
            // Fallback chain is the role from the parent category, then the current workspace's
            // DefaultRole taken from the request header, then the general default for the ticket
            // type ID.
            var roleId = ActivityCommon.GetRoleFromCategory(parentCategory);

            if (roleId == Guid.Empty)
            {
                // When workspaces are disabled, this skips straight to the per-type default role.
                var currentWorkspace = WorkspacesEnabled() ? GetUserCurrentWorkspace() : null;

                if (currentWorkspace != null && currentWorkspace.DefaultRole != Guid.Empty)
                {
                    roleId = currentWorkspace.DefaultRole;
                }
                else
                {
                    roleId = GeneralSettings.GetDefaultRoleForType(ticketTypeId);
                }
            }

            return roleId;
        }

        private void AddJournalEntries(SPSObject spsObject, MoveToWorkspaceRequest info, Guid currentWorkspaceId)
        {
            // The move entry is hidden from the portal, and its comment is stored as HTML, with
            // plain text converted first.
            var journalEntry = new JournalEntry(spsObject.ObjectID, spsObject.TypeID, 110)
            {
                Comments = HtmlConverter.IsHtml(info.Comment) ? info.Comment : HtmlConverter.ConvertPlainTextToHtml(info.Comment),
                Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                VisibleInPortal = false
            };

            // A title falls back to an empty string when the ID is empty, the workspace is not
            // found, or workspaces are disabled.
            journalEntry.Parameters.Add(new JournalEntryParameter("old", (currentWorkspaceId != Guid.Empty ? GetWorkspaceById(currentWorkspaceId)?.Title : null) ?? string.Empty));
            journalEntry.Parameters.Add(new JournalEntryParameter("new", (info.TargetWorkspaceId != Guid.Empty ? GetWorkspaceById(info.TargetWorkspaceId)?.Title : null) ?? string.Empty));

            // Both change entries are built before Update and added to the journal only after it,
            // and each is added only when it is non-null.
            var categoryJournalEntry = ActivityCommon.GetJournalEntryIfValueChanged(
                spsObject, "SPSScCategoryClassBase", (int)EJournalTypes.CategoryChanged, "Category");

            var recipientRoleJournalEntry = ActivityCommon.GetJournalEntryIfValueChanged(
                spsObject, "SPSScRoleClassBase", (int)EJournalTypes.RecipientRoleChanged, "RecipientRole");

            // This is the only save of the field changes made in MoveToWorkspace.
            spsObject.Update();

            JournalManager.AddJournalEntry(journalEntry);

            if (categoryJournalEntry != null)
            {
                JournalManager.AddJournalEntry(categoryJournalEntry);
            }

            if (recipientRoleJournalEntry != null)
            {
                JournalManager.AddJournalEntry(recipientRoleJournalEntry);
            }
        }
    }
}
