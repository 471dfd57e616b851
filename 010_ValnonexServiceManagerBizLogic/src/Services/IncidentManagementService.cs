/*
 * Serves incident operations for a service-management backend. It builds filter expressions for
 * assets, services, users and portfolios, and reads the objects an incident depends on. It also
 * creates repair orders and drives computer reinstall and recovery through the Empirum service.
 * Finally, it switches incidents between major and standard handling. Most methods compose
 * where-expression strings and run them through the injected _dbProvider, either directly or
 * inside RunInUiTransaction. State-changing methods run under SpsBizLogicSecurityContext; the
 * major/standard switches also open an SPSTransactionScope that is completed only after every
 * update and journal entry has succeeded. GetReportFilters reuses the static builders
 * GetServicesBasicWhereExpression and GetPortfolioAudienceWhereClause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Valnonex.Contracts.MasterData.ServiceContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.DataLayer.Persistence;
using Valnonex.ServiceManager.Contracts;
using talnerex.ServiceManager.Common;
using talnerex.ServiceManager.BizLogic.Utility;
using talnerex.SPS.Contracts.Connectors.Empirum;
using talnerex.SPS.Contracts.Portal.DataContracts;
using talnerex.SPS.Contracts.Portal.ServiceContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.Security;
using talnerex.SPS.Utility.GlobalConfiguration;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.Common.DataContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.ServiceManager.Common.Helpers;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Operations related to Incident management.
    /// </summary>
    public class IncidentManagementService : IIncidentManagementService
    {
        /// <summary>
        /// Sentinel values that GetIncidentFilterStatuses adds to the status list from the
        /// database: 0 is the "All" item, -1 the blank item and -2 the "Open" item.
        /// </summary>
        private const int _allStatusesItemValue = 0;
        private const int _noStatusItemValue = -1;
        private const int _openStatusItemValue = -2;

        /// <summary>
        /// _incidentType is the type name passed to GetAccountForObject. The two class names are
        /// used as table names in the queries and updates below.
        /// </summary>
        private const string _incidentType = "SPSActivityTypeIncident";
        private const string _incidentClassName = "SPSActivityClassIncident";
        private const string _communicationClassName = "ESMActivityClassCommunication";

        /// <summary>
        /// Set once in the constructor and shared by every instance method. The Empirum service is
        /// not among these fields; it is resolved on each access.
        /// </summary>
        private readonly IDbProvider _dbProvider;
        private readonly IJournalService _journalService;
        private readonly IAccountService _accountService;
        private readonly ISelfServiceOrder _selfServiceOrder;

        /// <summary>
        /// Returns one entry for each non-empty reference among asset, service, affected asset and
        /// affected service, in that order. Each entry holds the display name and the object ID.
        /// For example, if only Service and ServiceAffected are set, the result has two entries.
        /// Any exception is wrapped in a ServiceManagerException.
        /// </summary>
        public DependencyInfo[] GetDependencies(Guid objID)
        {
            try
            {
                var dependencies = new Queue<DependencyInfo>();

                // A single query loads all four object/type pairs. If the incident is not found,
                // every ID stays Guid.Empty and the result is an empty array.
                var depInfo = _dbProvider.RunInUiTransaction(() => GetIncidentDependencyData(objID));

                var dependencyIds = new[]
                    {
                        new {ObjectId = depInfo.AssetObjectId, TypeId = depInfo.AssetTypeId},
                        new {ObjectId = depInfo.ServiceObjectId, TypeId = depInfo.ServiceTypeId},
                        new {ObjectId = depInfo.AssetAffectedObjectId, TypeId = depInfo.AssetAffectedTypeId},
                        new {ObjectId = depInfo.ServiceAffectedObjectId, TypeId = depInfo.ServiceAffectedTypeId}
                    }.ToList();

                // Only the object ID decides whether a reference counts; its type ID is not
                // checked.
                var positiveIds = dependencyIds.FindAll(dep => dep.ObjectId != Guid.Empty);
                if (positiveIds.Count > 0)
                {
                    var objectIds = new List<Guid>();
                    var typeIds = new Queue<Guid>();

                    positiveIds.ForEach(dep =>
                    {
                        objectIds.Add(dep.ObjectId);
                        typeIds.Enqueue(dep.TypeId);
                    });

                    // objectIds and typeIds are filled in the same order, so index i pairs each
                    // type with its object.
                    int i = 0;
                    foreach (var typeId in typeIds)
                    {
                        var objectId = objectIds[i];

                        // The display name is computed from the type's DisplayExpression metadata.
                        // Each lookup runs in its own UI transaction, so there is one query per
                        // dependency.
                        var displayName = _dbProvider.RunInUiTransaction(() => (string)ObjectReader.GetValue(typeId, objectId, SPSDataEngineSchemaReader.TypeGetMetaInfo(typeId, "DisplayExpression")));

                        dependencies.Enqueue(new DependencyInfo
                        {
                            Name = displayName,
                            ObjectID = objectId
                        });

                        i++;
                    }
                }

                return dependencies.ToArray();
            }
            catch (Exception ex)
            {
                throw new ServiceManagerException("An error occurred while trying to get dependencies info.", ex);
            }
        }

        /// <summary>
        /// Stores the collaborators. The Empirum service is not injected here but resolved from the
        /// container whenever it is needed.
        /// </summary>
        public IncidentManagementService(
            IJournalService journalService,
            IDbProvider dbProvider,
            IAccountService accountService,
            ISelfServiceOrder selfServiceOrder)
        {
            _journalService = journalService;
            _dbProvider = dbProvider;
            _accountService = accountService;
            _selfServiceOrder = selfServiceOrder;
        }

        /// <summary>
        /// Resolved anew on every access, so ReinstallComputer and RecoverComputer resolve it
        /// several times per call. The result may be null, which the callers check before use.
        /// </summary>
        private IEmpirumService EmpirumService
        {
            get { return ContainerFactory.Resolver.Get<IEmpirumService>(); }
        }

        /// <summary>
        /// Return available filter statuses
        /// </summary>
        /// <returns></returns>
        public FilterItem[] GetIncidentFilterStatuses()
        {
            // Reads the statuses whose StateGroup is 7, sorted by Value in descending order, and
            // maps each row to a FilterItem.
            var filterStatusItems = _dbProvider.RunInUiTransaction(() => _dbProvider.GetData("SPSCommonPickupObjectStatus", "Value, DisplayString",
                                                   new QueryOptions
                                                   {
                                                       OrderBy = new[] { new Order { Column = "Value", Type = OrderType.Desc } },
                                                       WhereExpression = "StateGroup = 7" },
                new Func<DataRow, FilterItem>(r => new FilterItem((int)r["Value"], (string)r["DisplayString"]))))
                .ToList();

            // Both items are inserted at index 0, so the blank item (-1) ends up first and "All"
            // (0) second. For example, [x, y] becomes [(-1,""), (0,"All"), x, y].
            filterStatusItems.Insert(0, new FilterItem(_allStatusesItemValue, "All"));
            filterStatusItems.Insert(0, new FilterItem(_noStatusItemValue, ""));

            // The "Open" item goes directly before the first item whose value is 204. If no such
            // value exists, the list has no "Open" item.
            for (int i = 0; i < filterStatusItems.Count;i++)
            {
                if (filterStatusItems[i].Value == 204)
                {
                    filterStatusItems.Insert(i, new FilterItem(_openStatusItemValue, "Open"));
                    break;
                }
            }

            return filterStatusItems.ToArray();
        }

        /// <summary>
        /// Get filters for SelfService Module
        /// </summary>
        /// <returns></returns>
        public IncidentFilters GetFilters(Guid userId)
        {
            // Builds the asset and service where expressions that restrict self-service choices to
            // one user.
            var ret = new IncidentFilters();

            var serviceConfig = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

            string computerWhereStatus = string.Empty;

            // The configured exclusion list is inserted verbatim into a NOT IN clause. An empty
            // setting adds nothing.
            if (serviceConfig.ExcludeComputersWhereStatusIn.Length > 0)
            {
                computerWhereStatus = " AND State not in (" + serviceConfig.ExcludeComputersWhereStatusIn + ")";
            }

            // Selects common-class objects except one fixed type ID, applies the optional state
            // exclusion, and keeps only objects that also have an asset-class record.
            string assetComputerFilter = string.Format(
                "T(SPSCommonClassBase)[TypeID <>'b9502c2f-9cb1-4247-96f1-c71240ff1e3a'{0}] AND T(SPSAssetClassBase).Id is not null", computerWhereStatus.Length > 0 ? computerWhereStatus : "");

            // Placeholder {0} is the user and {1} the asset filter. An asset matches if it is
            // assigned to the user or is a computer whose assigned accounts are owned by the user.
            ret.AssetWhere =
                string.Format(
                    "({1}) AND (AssignedUser.ID = '{0}' OR T(SPSComputerClassBase).AssignedAccounts.Owner.ID = '{0}')", userId, assetComputerFilter);

            // The doubled braces leave a literal {0} in serviceWhereFormat for the second Format
            // call below, while 1 and 20 are fixed now. After this line the text contains
            // "B.Consumer = '{0}' AND B.OrderType <> 20".
            string serviceWhereFormat = string.Format("EXISTS(SUBQUERY(SVCServiceBookingClassBase AS B, B.ID, base.ID = B.Service AND B.ProvisioningStatus = {0} AND B.Uninstalled = 0 AND B.Consumer = '{{0}}' AND B.OrderType <> {1}))", 1, 20);

            string serviceWhereGetterState = string.Format("T(SPSCommonClassBase).State = {0}", 1012);

            // An empty user ID uses only the state condition with value 1012 instead of the
            // booking subquery.
            ret.ServicesWhere = userId == Guid.Empty ? serviceWhereGetterState : string.Format(serviceWhereFormat, userId);

            return ret;
        }

        /// <summary>
        /// Get filters for reports
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="allAssets"></param>
        /// <param name="affectedUserIDs"></param>
        /// <returns></returns>
        public IncidentFilters GetReportFilters(Guid userId, bool allAssets, Guid[] affectedUserIDs)
        {
            // Builds the asset and service filters for reports across the requesting user and any
            // affected users.
            var ret = new IncidentFilters();

            // The affected users are copied first and userId is always appended last, so the list
            // is never empty. userId appears twice if it is also among the affected users.
            var userIDs = new Queue<Guid>(affectedUserIDs != null && affectedUserIDs.Length > 0 ? affectedUserIDs : new Guid[0]);
            userIDs.Enqueue(userId);

            var serviceConfig = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

            // Base asset condition: at least one of the listed UsedInType columns is non-null.
            var assetComputerFilterBuilder = new StringBuilder(
                "(COALESCE(UsedInTypeSPSAssetTypeMobile, UsedInTypeSPSAssetTypeSIM, UsedInTypeSPSAssetTypeNetworkDevice, UsedInTypeSPSAssetTypeSpecialDevice, UsedInTypeSPSComputerType, UsedInTypeSPSMonitorType, UsedInTypeSPSPrinterType, UsedInTypeSPSAssetTypeGenericPeripheralDevice, UsedInTypeSPSAssetType, UsedInTypeSPSPortableStorageType) IS NOT NULL)");

            // A null or empty exclusion setting adds no state condition.
            if (!string.IsNullOrEmpty(serviceConfig.ExcludeComputersWhereStatusIn))
            {
                var statusFilter = $"T(SPSCommonClassBase).=State NOT IN ({serviceConfig.ExcludeComputersWhereStatusIn})";

                assetComputerFilterBuilder.Append(" AND " + statusFilter);
            }

            // When allAssets is true, the user restriction is skipped and assets match regardless
            // of who they are assigned to.
            if (!allAssets)
            {
                // Both IN conditions are built from the same list of user IDs. An asset matches if
                // it is assigned to, or is a computer account owned by, any of those users.
                assetComputerFilterBuilder.Append(
                    " AND (" + DALHelper.BuildInCondition("AssignedUser.ID", userIDs, false) +
                    " OR " + DALHelper.BuildInCondition("T(SPSComputerClassBase).AssignedAccounts.Owner.ID", userIDs, false) +
                    ")");
            }

            ret.AssetWhere = assetComputerFilterBuilder.ToString();

            // Builds one service expression per user with no portfolio and collapses its
            // whitespace. Each expression is wrapped in parentheses and the results are OR-joined,
            // so a service visible to any user matches. For two users the result is "((w1) OR
            // (w2))".
            var expression = userIDs.Select(id => RemoveMultiSpaces(GetServicesBasicWhereExpression(id, Guid.Empty)));
            ret.ServicesWhere = "(" + string.Join(" OR ", expression.Select(w => "(" + w + ")")) + ")";

            return ret;
        }

        /// <summary>
        /// Returns where statement for users excluding ignored in configuration
        /// </summary>
        /// <returns>new where statement for user</returns>
        public string GetUsersFilter()
        {
            // Returns a NOT IN state condition from the configured exclusion list, or an empty
            // string when the list is empty.
            var serviceConfig = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

            var computerWhereStatus = serviceConfig.ExcludeUsersWhereStatusIn;

            return computerWhereStatus.Length > 0 ? "T(SPSCommonClassBase).State NOT IN (" + computerWhereStatus + ")" : String.Empty;
        }

        /// <summary>
        /// Sends repair Service order for the users node.
        /// </summary>
        /// <param name="incidentId">Incident id.</param>
        /// <returns>Created repair order Id.</returns>
        public Guid RepairService(Guid incidentId)
        {
            // Resolves the incident's user, that user's location, the incident's service and the
            // user's eligible bookings of that service, then creates a repair order and writes a
            // journal entry. Each missing piece raises a ServiceManagerException.
            using (new SpsBizLogicSecurityContext())
            {
                // ISNULL takes the user-class ID when the object is a user record and otherwise
                // the activity's initiator.
                var tbl = _dbProvider.GetData("SPSCommonClassBase",
                                              $"ISNULL(T(SPSUserClassBase).ID, T(SPSActivityClassBase).Initiator) as UserID",
                                              $"[Expression-ObjectID] = '{incidentId}'");
                // Exactly one row is required. Zero rows fall through to the exception at the end
                // of the method.
                if (tbl.Rows.Count == 1)
                {
                    var row = tbl.Rows[0];
                    var userId = row.Field<Guid>("UserId");

                    var locationTbl = _dbProvider.GetData("SPSUserClassBase", "T(SPSCommonClassBase).Location as Location", $"ID = '{userId}'");

                    // The same user is both recipient and delivery user, and the order is approved
                    // automatically.
                    var uninstallOrderInfo = new UninstallOrderInfo
                    {
                        RecipientID = userId,
                        DeliveryUserID = userId,
                        IsDeliveryToAddress = false,
                        AutomaticApproval = true
                    };

                    // The delivery location is set only when the user row is found; otherwise it
                    // keeps its default.
                    if (locationTbl.Rows.Count != 0)
                    {
                        uninstallOrderInfo.DeliveryLocationID = locationTbl.Rows[0].Field<Guid>("Location");
                    }

                    var serviceTable = _dbProvider.GetData(
                        "SPSActivityClassBase", 
                        "Service", 
                        $"[Expression-ObjectID] = '{incidentId}'");
                    if (serviceTable.Rows.Count == 0)
                        throw new ServiceManagerException($"Incident {incidentId} not found.");

                    // The column is nullable; a null value means the incident names no service.
                    var serviceId = serviceTable.Rows[0].Field<Guid?>("Service");
                    if (!serviceId.HasValue)
                        throw new ServiceManagerException($"No service was defined for incident {incidentId}.");

                    // Selects the user's bookings of the incident's service that meet all of
                    // these: order type 10, provisioning status null or 1, not uninstalled, not an
                    // additional installation, top-level or a child not covered by an alternative
                    // or mandatory set entry, repair mode nonzero, and no order-type-20 booking
                    // with status 0 or 1 pointing back at it. Placeholder {0} is the user and {1}
                    // the service.
                    const string bookingFilter =
                        "(Consumer = '{0}') " +
                        "AND (OrderType = 10) " +
                        "AND (ProvisioningStatus is null OR ProvisioningStatus = 1) " +
                        "AND (Uninstalled is null OR Uninstalled = 0) " +
                        "AND (AdditionalInstallationService is null OR AdditionalInstallationService = 0) " +
                        "AND (ParentBooking IS NULL OR (NOT EXISTS(SubQuery(SPSArticleGroupClassArticle as setRel, setRel.Id, " +
                        "setRel.Article = base.Service AND setRel.T(SPSArticleClassBase).ID = base.ParentBooking.Service " +
                        "AND (setRel.SetName.AlternativeSet = 0 OR setRel.IsMandatory = 1))))) " +
                        "AND Service.RepairMode <> 0 " +
                        "AND NOT EXISTS(SUBQUERY(SVCServiceBookingClassBase AS B, B.ID," +
                        "B.InstallationBooking = base.ID AND B.OrderType = 20 AND B.ProvisioningStatus IN (0,1))) " +
                        "AND Service = '{1}'";

                    var bookingTable = _dbProvider.GetData(
                        "SVCServiceBookingClassBase",
                        "[Expression-ObjectID]",
                        string.Format(bookingFilter, userId, serviceId));

                    // All matching bookings go into the one repair order.
                    var serviceBookingIds = bookingTable.Rows.Cast<DataRow>().Select(x => x.Field<Guid>("Expression-ObjectID")).ToArray();

                    if (serviceBookingIds.Length == 0)
                        throw new ServiceManagerException($"No bookings available for incident {incidentId}.");

                    Guid ret;

                    // The order is created before the journal entry is written, so a journal
                    // failure is reported after the order already exists.
                    try
                    {
                        ret = _selfServiceOrder.CreateRepairOrder(uninstallOrderInfo, serviceBookingIds);
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceManagerException("An error occurred while trying to create service repair order.", ex);
                    }

                    // The entry is marked for publishing and attributed to the interactive user.
                    var journalEntry = new AddJournalEntryInfo
                    {
                        ObjectId = incidentId,
                        EntryType = 203,
                        Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                        Publish = true
                    };

                    try
                    {
                        _journalService.AddJournalEntry(journalEntry);
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceManagerException("An error occurred while trying to create journal entry on service repair.", ex);
                    }

                    return ret;
                }
                throw new ServiceManagerException("User was not found in the database, unable to populate default recipient.");
            }
        }

        /// <summary>
        /// Returns the object Id of a fragment.
        /// </summary>
        /// <param name="fragmentId">Fragment id.</param>
        /// <param name="fragmentName">Fragment class name.</param>
        public Guid GetObjectId(Guid fragmentId, string fragmentName)
        {
            // fragmentName is used as the class to query. No matching row, or a value that cannot
            // be parsed, yields Guid.Empty.
            var tbl = _dbProvider.GetData(fragmentName, "[Expression-ObjectID] AS ObjectID", $"ID = '{fragmentId}'");
            return tbl.Rows.Count > 0 ? ConvertHelper.ParseGuid(tbl.Rows[0]["ObjectID"], Guid.Empty) : Guid.Empty;
        }

        /// <summary>
        /// For the AD account type, the object ID is looked up directly as an account. Any other
        /// type is first validated as an incident and then mapped to an account through the account
        /// service. The method returns early with IsValid false and a message when validation fails
        /// or reset is disabled.
        /// </summary>
        public CheckValidateItemInfo CheckResetAccount(Guid objectId, string type)
        {
            using (new SpsBizLogicSecurityContext())
            {
                CheckValidateItemInfo result = new CheckValidateItemInfo();

                Guid accountId;
                if ("SPSAccountTypeAD" == type)
                {
                    // FirstOrDefault gives Guid.Empty when no account matches, and that value is
                    // passed on to IsResetActionEnabled.
                    accountId = _dbProvider.GetData("SPSAccountClassBase", "ID",
                        $"[Expression-ObjectID] = '{objectId}'",
                        row => (Guid)row["ID"]).FirstOrDefault();
                }
                else
                {
                    //For Incidents
                    var objectIds = new List<Guid> { objectId };
                    string message;
                    // A non-empty message means at least one incident failed validation.
                    ValidationHelper.CheckIncidents(objectIds, out message);
                    if (!string.IsNullOrEmpty(message))
                    {
                        result.IsValid = false;
                        result.Message = message;

                        return result;
                    }
                    accountId = _accountService.GetAccountForObject(_incidentType, objectId);
                }

                bool isResetEnabled = _accountService.IsResetActionEnabled(accountId);
                if (!isResetEnabled)
                {
                    result.IsValid = false;
                    result.Message = GetPageString("ActionDisabled.Message");

                    return result;
                }

                // When reset is enabled, the result is returned without any values set here.
                return result;
            }
        }

        public SelectComputerInfo GetReinstallSelectComputerInfo(Guid ticketObjectId)
        {
            // The same restriction template is used below without a prefix; here the "C." alias
            // applies it inside the subquery.
            string computerRestrictionCondition = string.Format("{0}ManagementType = 3 AND {1}LocationID.Version <> 2", "C.T(SPSAssetClassBase).", "C.");
            string subQueryExpression = "Asset.T(SPSComputerClassBase).ID AS ComputerID, " +
                $"SUBQUERY(SPSComputerClassBase As C, C.ID, C.ID = base.Asset.T(SPSComputerClassBase).ID AND {computerRestrictionCondition}) As FitConditions";
            // FitConditions is non-null only when the incident's asset is a computer with
            // management type 3 and a location version other than 2. Otherwise, or when the
            // incident row is missing, the computer ID is Guid.Empty.
            var computerId = _dbProvider.GetData(_incidentClassName, subQueryExpression,
                $"[Expression-ObjectID] = '{ticketObjectId}'",
                row => !row.IsNull("FitConditions") ? row.Field<Guid?>("ComputerID").GetValueOrDefault() : Guid.Empty).FirstOrDefault();

            // Applies the same restriction directly to the computer class, for the
            // selectable-computer lists.
            string fullRestrictionCondition = string.Format("{0}ManagementType = 3 AND {1}LocationID.Version <> 2", "T(SPSAssetClassBase).", "");

            // The narrow expression also requires the computer's assigned user to have initiated
            // this ticket. The wide expression only applies the restriction. ActionNotSupported is
            // set when no fitting computer was found.
            var info = new SelectComputerInfo
            {
                ComputerId = computerId,
                ComputerWhereExpression = fullRestrictionCondition +
                    $" AND T(SPSAssetClassBase).AssignedUser.InitiatedActivities.[Expression-ObjectID] = '{ticketObjectId}'",
                ComputerAllWhereExpression = fullRestrictionCondition,
                ActionNotSupported = computerId == Guid.Empty
            };

            return info;
        }

        public void ReinstallComputer(ReinstallComputerInfo data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                // When no Empirum service is available, the method returns without doing anything.
                if (EmpirumService != null)
                {
                    Guid incidentObjectID = data.TicketObjectId;

                    // Takes the TypeID of the common record whose UsedInType equals the ticket's
                    // object ID. First throws if no such record exists.
                    Guid incidentId = _dbProvider.GetData("SPSCommonClassBase", "TypeID", $"UsedInType = '{incidentObjectID}'", row => row.Field<Guid>("TypeID")).First();

                    try
                    {
                        EmpirumService.ReinstallComputerFromTicket(data.ComputerId, incidentObjectID, incidentId);
                    }
                    catch (Exception exc)
                    {
                        // Only the message of the failure is carried into the new exception.
                        throw new ServiceManagerException(exc.Message);
                    }
                }
            }
        }

        public bool IsAlreadyMerged(Guid[] ids)
        {
            // Quotes each ID for the IN list; for example, ids {a, b} become "'a','b'". The method
            // returns true if any of those incidents already has a ParentMergedIncident.
            string in_block = string.Join(",", ids.Select(id => "'" + id.ToString() + "'"));
            string query = "ParentMergedIncident is not null and [Expression-ObjectID] in (" + in_block + ")";
            return _dbProvider.GetData(_incidentClassName, "ID", query).Rows.Count > 0;
        }

        public SelectComputerInfo GetRecoverSelectedComputerInfo(Guid ticketObjectId)
        {
            // Recovery uses the same computer-selection rules as reinstall.
            return GetReinstallSelectComputerInfo(ticketObjectId);
        }

        public RecoverComputerImageInfo GetBackupImages(Guid computerID)
        {
            bool isPasswordRequired = false;
            BackupImageInfo[] backupImages = new BackupImageInfo[0];
            // An empty computer ID or a missing Empirum service yields no password requirement and
            // an empty image list.
            if (computerID != Guid.Empty)
            {
                var empirumService = ContainerFactory.Resolver.Get<IEmpirumService>();

                if (empirumService != null)
                {
                    var images = empirumService.GetEasyRecoveryImages(computerID);

                    var backupImageInfos = Array.ConvertAll<EasyRecoveryImage, BackupImageInfo>(images, erImage => new BackupImageInfo
                    {
                        ImageID = erImage.ImageID,
                        ImageName = erImage.ImageName,
                        ImageDate = erImage.ImageDate,
                        LastModified = erImage.LastModified,
                        Partition = erImage.Partitions,
                        Version = erImage.Version
                    });

                    // A password is required only when the computer's location version equals 3. A
                    // missing computer row defaults to -1, which gives false.
                    isPasswordRequired = _dbProvider.GetData("SPSComputerClassBase", "LocationID.Version AS EVersion", $"ID = '{computerID}'", row => new int?(row.Field<int>("EVersion"))).FirstOrDefault().GetValueOrDefault(-1) == 3;
                    backupImages = backupImageInfos;
                }
            }
            return new RecoverComputerImageInfo
            {
                IsPasswordRequired = isPasswordRequired,
                AvailableImages = backupImages
            };
        }

        public void RecoverComputer(RecoverComputerInfo data)
        {
            using (new SpsBizLogicSecurityContext())
            {
                if (EmpirumService != null)
                {
                    Guid incidentObjectID = data.TicketObjectId;

                    Guid incidentId = _dbProvider.GetData("SPSCommonClassBase", "TypeID", $"UsedInType = '{incidentObjectID}'", row => row.Field<Guid>("TypeID")).First();

                    // The image list is read again so the chosen image can be matched by ID. A
                    // null list or an unknown ID passes a null image to RecoverComputerFromTicket.
                    var images = EmpirumService.GetEasyRecoveryImages(data.ComputerID);

                    var image = images != null ? images.FirstOrDefault(img => img.ImageID == data.ImageID) : null;

                    try
                    {
                        EmpirumService.RecoverComputerFromTicket(data.ComputerID, image, incidentObjectID, incidentId, data.Password);
                    }
                    catch (Exception exc)
                    {
                        throw new ServiceManagerException(exc.Message);
                    }
                }
            }
        }

        public void SwitchToMajor(Guid objectID, MarkAsMajorIncidentInfo info)
        {
            // Arguments are checked before any security context or transaction is opened.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (objectID == Guid.Empty)
            {
                throw new ArgumentException("Object ID of Incident is not defined");
            }

            using (new SpsBizLogicSecurityContext())
            {
                Guid communicationUpdateId;
                using (var scope = new SPSTransactionScope())
                {
                    // Loads the incident record, whose fragments can be indexed by class name. The
                    // changes below stay in memory until Update is called.
                    var record = ObjectRequest.GetSPSObject(SVMConst.IncidentTypeId, objectID);

                    DataRow activityRow = record["SPSActivityClassBase"];
                    DataRow incidentRow = record[_incidentClassName];
                    
                    incidentRow["MajorIncident"] = 1;
                    incidentRow["MajorIncidentProposalStatus"] = (int)MajorIncidentProposalStatus.Accepted;
                    // An existing proposal source is kept; only a zero value is replaced with 1.
                    if ((int)incidentRow["MajorIncidentProposalSource"] == 0)
                    {
                        incidentRow["MajorIncidentProposalSource"] = 1;
                    }
                    // An existing proposal date is kept. A missing or unparseable date is set to
                    // the current UTC time.
                    if (ConvertHelper.ParseDateTime(incidentRow["MajorIncidentProposalDate"], DateTime.MinValue) == DateTime.MinValue)
                    {
                        incidentRow["MajorIncidentProposalDate"] = AsqlHelper.PrepareDateTime(DateTime.UtcNow);
                    }

                    // Stays empty unless a communication fragment is created, which gates the
                    // message overwrite below.
                    communicationUpdateId = Guid.Empty;

                    if (info.VisibleInSac)
                    {
                        activityRow["VisibleInServiceAvailabilityCenter"] = 1;
                        activityRow["CommunicationTitle"] = info.Summary;

                        incidentRow["ServiceAffected"] = info.AffectedServiceID;

                        // The service reference is added only if it is not already present, so the
                        // list gets no duplicates.
                        if (!record.Related["SPSActivityClassBase", "Services"].GetRef().Cast<Guid>().Contains(info.AffectedServiceID))
                            record.AddRef("SPSActivityClassBase", "Services", info.AffectedServiceID);

                        DataRow communicationUpdate = record.CreateFragment(_communicationClassName);
                        communicationUpdate["Message"] = GetPageString("FirstCommunication.Message");
                        communicationUpdate["Status"] = CommunicationUpdateStatus.Open;
                        communicationUpdate["CreatedDate"] = DateTime.UtcNow;
                        // The new fragment's ID is captured so the later direct update can target
                        // exactly this fragment.
                        communicationUpdateId = (Guid)communicationUpdate["ID"];
                        record.AddFragment(_communicationClassName, communicationUpdate);
                    }

                    // Persists the flags, the reference and the new fragment before the direct
                    // updates, which operate on the rows written here.
                    record.Update();

                    // The message is first stored in the current UI culture. When that culture's
                    // LCID is not 9, it is overwritten with the en-US text, with single quotes
                    // doubled inside the literal. If the lookup returns null, the stored message
                    // becomes an empty string.
                    if ((communicationUpdateId != Guid.Empty) && !(CultureInfo.CurrentUICulture.LCID == 9))
                    {
                        _dbProvider.RunInUiTransaction(() =>
                            _dbProvider.Update(_communicationClassName, "Message",
                            "'" + Resources.GRM.GetString(typeof(IncidentManagementService), "FirstCommunication.Message", CultureInfo.GetCultureInfo("en-US"))?.Replace("'", "''") + "' AS Message",
                            $"[ID] = '{communicationUpdateId}'"));
                    }

                    // The title is written again with a direct update even when VisibleInSac is
                    // false. The update is skipped when no summary is given.
                    if (info.Summary != null)
                    {
                        _dbProvider.RunInUiTransaction(() =>
                            _dbProvider.Update("SPSActivityClassBase", "CommunicationTitle",
                            "'" + info.Summary.Replace("'", "''") + "' AS CommunicationTitle",
                            $"[Expression-ObjectID] = '{objectID}'"));
                    }

                    // This entry is written on every call, whether or not the incident is made
                    // visible.
                    var markAsMajorJournalEntry = new AddJournalEntryInfo
                    {
                        ObjectId = objectID,
                        EntryType = 94,
                        Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID
                    };

                    _journalService.AddJournalEntry(markAsMajorJournalEntry);

                    // Sets the affected service's health status and the update time, restricted to
                    // article records used as services. The first branch also sets
                    // IncludeInServiceAvailabilityCenter to 1.
                    if (info.VisibleInSac)
                    {
                        if (info.IncludeAffectedServiceInSac)
                        {
                            _dbProvider.RunInUiTransaction(() =>
                                _dbProvider.Update("SPSArticleClassBase", "CurrentAvailability, HealthStatusLastUpdate, IncludeInServiceAvailabilityCenter",
                                    $"{(int)info.AffectedServiceHealthStatus} AS CurrentAvailability, {AsqlHelper.PrepareDateTime(DateTime.UtcNow, true)} AS HealthStatusLastUpdate, 1 AS IncludeInServiceAvailabilityCenter",
                                    $"ID = '{info.AffectedServiceID}' AND UsedInTypeSPSArticleTypeService IS NOT NULL"));
                        }
                        else
                        {
                            _dbProvider.RunInUiTransaction(() =>
                                _dbProvider.Update("SPSArticleClassBase", "CurrentAvailability, HealthStatusLastUpdate",
                                    $"{(int)info.AffectedServiceHealthStatus} AS CurrentAvailability, {AsqlHelper.PrepareDateTime(DateTime.UtcNow, true)} AS HealthStatusLastUpdate",
                                    $"ID = '{info.AffectedServiceID}' AND UsedInTypeSPSArticleTypeService IS NOT NULL"));
                        }

                        // The second journal entry is written only when the incident is made
                        // visible.
                        var vsacJournalEntry = new AddJournalEntryInfo
                        {
                            ObjectId = objectID,
                            EntryType = 95,
                            Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID
                        };

                        _journalService.AddJournalEntry(vsacJournalEntry);
                    }

                    // Nothing is committed unless every step above succeeded without throwing.
                    scope.Complete();
                }
            }
        }

        public void SwitchToStandard(Guid objectID, bool revertFromMajor, bool removeServiceFromSac)
        {
            // Unlike SwitchToMajor, the security context is opened before the argument check.
            using (new SpsBizLogicSecurityContext())
            {
                if (objectID == Guid.Empty)
                {
                    throw new ArgumentException("ID of Change is not defined");
                }

                using (var scope = new SPSTransactionScope())
                {
                    // All updates share one UI transaction. They clear the title and visibility,
                    // reset services affected by this incident to OK health, and optionally take
                    // them out of the availability center and clear the major flag.
                    // MajorIncidentProposalStatus is not touched.
                    _dbProvider.RunInUiTransaction(() =>
                    {
                        _dbProvider.Update("SPSActivityClassBase", "CommunicationTitle, VisibleInServiceAvailabilityCenter",
                            "NULL AS CommunicationTitle, 0 AS VisibleInServiceAvailabilityCenter",
                            $"[Expression-ObjectID] = '{objectID}'");

                        if (removeServiceFromSac)
                        {
                            _dbProvider.Update("SPSArticleClassBase", "CurrentAvailability, HealthStatusLastUpdate, IncludeInServiceAvailabilityCenter",
                                    $"{(int)SPSServiceHealthStatus.OK} AS CurrentAvailability, {AsqlHelper.PrepareDateTime(DateTime.UtcNow, true)} AS HealthStatusLastUpdate, 0 AS IncludeInServiceAvailabilityCenter",
                                    $"IncidentAffected.[Expression-ObjectID] = '{objectID}' AND UsedInTypeSPSArticleTypeService IS NOT NULL");
                        }
                        else
                        {
                            _dbProvider.Update("SPSArticleClassBase", "CurrentAvailability, HealthStatusLastUpdate",
                                    $"{(int)SPSServiceHealthStatus.OK} AS CurrentAvailability, {AsqlHelper.PrepareDateTime(DateTime.UtcNow, true)} AS HealthStatusLastUpdate",
                                    $"IncidentAffected.[Expression-ObjectID] = '{objectID}' AND UsedInTypeSPSArticleTypeService IS NOT NULL");
                        }

                        // When revertFromMajor is false, the MajorIncident flag stays set and only
                        // the availability-center data is reset.
                        if (revertFromMajor)
                        {
                            _dbProvider.Update(_incidentClassName, "MajorIncident",
                                "0 AS MajorIncident",
                                $"[Expression-ObjectID] = '{objectID}'");
                        }
                    });

                    // Deletes every communication fragment of the incident with a direct command,
                    // outside the UI transaction but inside the scope.
                    DirectDbCommand.ExecuteNonQuery($"DELETE FROM {_communicationClassName} WHERE [Expression-ObjectID] = '{objectID}'");

                    // Entry type 96 is written whichever options were chosen.
                    var toStandardJournalEntry = new AddJournalEntryInfo
                    {
                        ObjectId = objectID,
                        EntryType = 96,
                        Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID
                    };

                    _journalService.AddJournalEntry(toStandardJournalEntry);

                    scope.Complete();
                }
            }
        }

        public void ProposeMajor(Guid objectID, ProposeMajorIncidentInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (objectID == Guid.Empty)
            {
                throw new ArgumentException("Object ID of Incident is not defined");
            }

            using (new SpsBizLogicSecurityContext())
            {
                using (var scope = new SPSTransactionScope())
                {
                    var record = ObjectRequest.GetSPSObject(SVMConst.IncidentTypeId, objectID);
                    DataRow incidentRow = record[_incidentClassName];

                    // An empty affected service is stored as DBNull, which clears any service set
                    // earlier.
                    incidentRow["ServiceAffected"]
                        = info.AffectedServiceID != Guid.Empty ? (object)info.AffectedServiceID : DBNull.Value;

                    // Unlike SwitchToMajor, the source and date are always overwritten and the
                    // status is set to Proposed.
                    incidentRow["MajorIncidentProposalSource"] = info.ProposalSource;
                    incidentRow["MajorIncidentProposalStatus"] = (int)MajorIncidentProposalStatus.Proposed;
                    incidentRow["MajorIncidentProposalDate"] = AsqlHelper.PrepareDateTime(DateTime.UtcNow);

                    // The service reference is added only for a non-empty service and only if it
                    // is not already present.
                    if (info.AffectedServiceID != Guid.Empty)
                    {
                        if (!record.Related["SPSActivityClassBase", "Services"].GetRef().Cast<Guid>().Contains(info.AffectedServiceID))
                            record.AddRef("SPSActivityClassBase", "Services", info.AffectedServiceID);
                    }

                    record.Update();

                    var proposeMajorJournalEntry = new AddJournalEntryInfo
                    {
                        ObjectId = objectID,
                        EntryType = 97,
                        Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID,
                        Comments = info.Comment
                    };

                    _journalService.AddJournalEntry(proposeMajorJournalEntry);

                    scope.Complete();
                }
            }

            // The compliance-rule event is raised after the scope has been disposed. It is reached
            // only when no exception was thrown inside the scope.
            ComplianseRuleHelper.RaiseCREvent(SVMConst.CR_Incident_ProposeMajor_Id, new ObjectDescriptor(objectID, SVMConst.IncidentTypeId));
        }

        public void DeclineProposeMajor(Guid objectID)
        {
            if (objectID == Guid.Empty)
            {
                throw new ArgumentException("ID of Change is not defined");
            }

            using (new SpsBizLogicSecurityContext())
            {
                using (var scope = new SPSTransactionScope())
                {
                    _dbProvider.RunInUiTransaction(() =>
                    {
                        // Only the proposal status changes to Declined; the affected service and
                        // proposal source are kept.
                        _dbProvider.Update(_incidentClassName, "MajorIncidentProposalStatus",
                                $"{(int)MajorIncidentProposalStatus.Declined} AS MajorIncidentProposalStatus",
                                $"[Expression-ObjectID] = '{objectID}'");
                    });

                    // Entry type 98 is attributed to the interactive user.
                    var declineJournalEntry = new AddJournalEntryInfo
                    {
                        ObjectId = objectID,
                        EntryType = 98,
                        Creator = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID
                    };

                    _journalService.AddJournalEntry(declineJournalEntry);

                    scope.Complete();
                }
            }
        }

        public static Guid GetInteractiveUserDefaultComputer()
        {
            // A null result means the interactive user has no default computer, which is returned
            // as Guid.Empty.
            var computerId = ActivityHelper.GetUserDefaultComputer(SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID);
            return computerId?.Id ?? Guid.Empty;
        }

        /// <summary>
        /// Creates entity holding info about all the referenced fragments.
        /// </summary>
        /// <param name="incidentObjectId">Incident object Id.</param>
        /// <returns>Incident dependency data.</returns>
        private IncidentDependencyData GetIncidentDependencyData(Guid incidentObjectId)
        {
            // Every ID starts as Guid.Empty and stays so unless the query returns a row.
            var incidentDependencyData = new IncidentDependencyData();

            // Selects the object ID and type ID of four references in one query. The line breaks
            // and tabs inside the string are only whitespace.
            var query =
                  "Asset.[Expression-ObjectID] as AssetObjectId, \r\n" +
                  "\t\t\t\t\tAsset.T(SPSCommonClassBase).TypeId as AssetTypeId,\r\n" +
                  "\t\t\t\t\tT(SPSActivityClassBase).Service.[Expression-ObjectID] as ServiceObjectId,\r\n" +
                  "\t\t\t\t\tT(SPSActivityClassBase).Service.T(SPSCommonClassBase).TypeId as ServiceTypeId, \r\n" +
                  "\t\t\t\t\tAssetAffected.[Expression-ObjectID] as AssetAffectedObjectId, \r\n" +
                  "\t\t\t\t\tAssetAffected.T(SPSCommonClassBase).TypeId as AssetAffectedTypeId, \r\n" +
                  "\t\t\t\t\tServiceAffected.[Expression-ObjectID] as ServiceAffectedObjectId,\r\n" +
                  "\t\t\t\t\tServiceAffected.T(SPSCommonClassBase).TypeId as ServiceAffectedTypeId";

            var incidentRow = _dbProvider.GetData(_incidentClassName, query, $"[Expression-ObjectId] = '{incidentObjectId}'");
            // A null table or an empty result leaves all IDs empty.
            if (incidentRow?.Rows.Count > 0)
            {
                var row = incidentRow.Rows[0];

                // DBNull or unparseable values fall back to Guid.Empty.
                incidentDependencyData.AssetObjectId = ConvertHelper.ParseGuid(row["AssetObjectId"], Guid.Empty);
                incidentDependencyData.AssetTypeId = ConvertHelper.ParseGuid(row["AssetTypeId"], Guid.Empty);

                incidentDependencyData.ServiceObjectId = ConvertHelper.ParseGuid(row["ServiceObjectId"], Guid.Empty);
                incidentDependencyData.ServiceTypeId = ConvertHelper.ParseGuid(row["ServiceTypeId"], Guid.Empty);

                incidentDependencyData.AssetAffectedObjectId = ConvertHelper.ParseGuid(row["AssetAffectedObjectId"], Guid.Empty);
                incidentDependencyData.AssetAffectedTypeId = ConvertHelper.ParseGuid(row["AssetAffectedTypeId"], Guid.Empty);

                incidentDependencyData.ServiceAffectedObjectId = ConvertHelper.ParseGuid(row["ServiceAffectedObjectId"], Guid.Empty);
                incidentDependencyData.ServiceAffectedTypeId = ConvertHelper.ParseGuid(row["ServiceAffectedTypeId"], Guid.Empty);
            }

            return incidentDependencyData;
        }

        private static string GetPageString(string id)
        {
            var type = typeof (IncidentManagementService);
            // Looks up the text in the current culture's resources, keyed by this type.
            return Resources.GRM.GetString(type, id);
        }

        private static string RemoveMultiSpaces(string str)
        {
            // Collapses every run of whitespace into one space and trims the ends; for example, "
            // a \r\n  b " becomes "a b".
            return Regex.Replace(str, @"\s+", " ").Trim();
        }

        public static string GetServicesBasicWhereExpression(Guid userId, Guid portfolioId)
        {
            // Requires an Accepted or Uninstalling state and at least one visible top-level
            // catalog item.
            List<string> conditions = new List<string>
            {
                string.Format("T(SPSCommonClassBase).State in ({0}, {1})", (int) State.Accepted, (int) State.Uninstalling),
                "RelatedCatalogItems[Visible = 1 AND Parent IS NULL]",
            };
            // With no portfolio given, the user's audience clause is used. Otherwise the service
            // must belong to that portfolio or to an unrestricted portfolio in Logical state.
            if (portfolioId == Guid.Empty)
                conditions.Add(GetPortfolioAudienceWhereClause(userId, true));
            else
                conditions.Add(string.Format("RelatedCatalogItems.T(SPSPortfolioClassBase)[ID = '{0}' OR (T(SPSCommonClassBase).State= {1} AND IsUnrestricted = 1)]", portfolioId, (int)State.Logical));
            // All conditions are AND-joined into one expression.
            return string.Join(" AND ", conditions.ToArray());
        }

        public static string GetPortfolioAudienceWhereClause(Guid userId, bool forServicesQuery)
        {
            // Calls the full overload with only the user set.
            return GetPortfolioAudienceWhereClause(userId, Guid.Empty, Guid.Empty, Guid.Empty, forServicesQuery);
        }

        public static string GetPortfolioAudienceWhereClause(Guid userId, Guid locationId, Guid orgUnitId, Guid roleId, bool forServicesQuery)
        {
            // In services mode, an "=" is inserted before member paths throughout the clause, and
            // the whole clause is wrapped in a RelatedCatalogItems portfolio filter.
            string equalIfNeeded = forServicesQuery ? "=" : "";
            List<string> portfolioConditions = new List<string>
            {
                "ID IN SubQuery(SPSPortfolioClassBase as p, p.ID, p." + equalIfNeeded + "IsUnrestricted = 1)"
            };

            // With both user and location set, the user must manage the location and its ID must
            // match. With only a location, the ID must match. With only a user, the user must
            // manage the location or live there.
            if (locationId != Guid.Empty || userId != Guid.Empty)
            {
                string locationSubQuery = string.Empty;
                if (locationId != Guid.Empty && userId != Guid.Empty)
                    locationSubQuery = string.Format("(Manager = '{0}' OR SubManager = '{0}') AND ID = '{1}'", userId, locationId);
                else if (locationId != Guid.Empty)
                    locationSubQuery = string.Format("ID = '{0}'", locationId);
                else if (userId != Guid.Empty)
                    locationSubQuery = string.Format("Manager = '{0}' OR SubManager = '{0}' OR ID IN SubQuery(SPSUserClassBase as u, u.T(SPSCommonClassBase).Location, u.ID = '{0}')", userId);
                portfolioConditions.Add("ID IN SubQuery(SPSPortfolioClassBase as p, p.ID, p." + equalIfNeeded + "AuthorizedLocations[" + locationSubQuery + "])");
            }

            // Role conditions are AND-joined: the given role and/or membership of the user.
            if (roleId != Guid.Empty || userId != Guid.Empty)
            {
                List<string> roleSubConditions = new List<string>();
                if (roleId != Guid.Empty)
                    roleSubConditions.Add(String.Format("T(SPSSecurityClassRole).ID = '{0}'", roleId));
                if (userId != Guid.Empty)
                    roleSubConditions.Add(String.Format("T(SPSSecurityClassRole).Members.{0}ID = '{1}'", equalIfNeeded, userId));
                portfolioConditions.Add(String.Format("ID IN SubQuery(SPSPortfolioClassBase as p, p.ID, p."+ equalIfNeeded+"AuthorizedRoles[{0}])", string.Join(" AND ", roleSubConditions.ToArray())));
            }

            if (userId != Guid.Empty)
            {
                portfolioConditions.Add(String.Format("ID IN SubQuery(SPSPortfolioClassBase as p, p.ID, p." + equalIfNeeded+ "AuthorizedUsers.{0}ID = '{1}')", equalIfNeeded, userId));
            }

            // Organisational units follow the same three-way pattern as locations, using the
            // user's OU.
            if (orgUnitId != Guid.Empty || userId != Guid.Empty)
            {
                string orgUnitsSubQuery = string.Empty;
                if (orgUnitId != Guid.Empty && userId != Guid.Empty)
                    orgUnitsSubQuery = string.Format("(Manager = '{0}' OR SubManager = '{0}') AND ID = '{1}'", userId, orgUnitId);
                else if (orgUnitId != Guid.Empty)
                    orgUnitsSubQuery = string.Format("ID = '{0}'", orgUnitId);
                else if (userId != Guid.Empty)
                    orgUnitsSubQuery = string.Format("Manager = '{0}' OR SubManager = '{0}' OR ID IN SubQuery(SPSUserClassBase as u, u.T(SPSCommonClassBase).OU, u.ID = '{0}')", userId);
                portfolioConditions.Add("ID IN SubQuery(SPSPortfolioClassBase as p, p.ID, p." + equalIfNeeded + "AuthorizedOrgUnits[" + orgUnitsSubQuery + "])");
            }
            
            StringBuilder sb = new StringBuilder();
            if (forServicesQuery)
            {
                sb.Append("RelatedCatalogItems.T(SPSPortfolioClassBase)[");
            }
            // In services mode the result starts
            // "RelatedCatalogItems.T(SPSPortfolioClassBase)[=T(SPSCommonClassBase).=State="
            // followed by the Logical state number.
            sb.AppendFormat("{0}T(SPSCommonClassBase).{0}State={1}", equalIfNeeded, (int)State.Logical);

            // When all four IDs are empty, the audience list is not appended, and the clause
            // checks only the Logical state. With only a user set, the list joins unrestricted,
            // location, role, user and OU conditions with OR.
            if ((userId != Guid.Empty || locationId != Guid.Empty || orgUnitId != Guid.Empty) || roleId != Guid.Empty)
            {
                sb.AppendFormat(" AND ({0})", string.Join(" OR ", portfolioConditions.ToArray()));
            }

            if (forServicesQuery)
            {
                sb.Append("]");
            }
            return sb.ToString();
        }

        #region Nested classes

        /// <summary>
        /// Holds the object and type IDs for the incident's four references, filled by
        /// GetIncidentDependencyData; any not set stay Guid.Empty.
        /// </summary>
        class IncidentDependencyData
        {
            public Guid AssetTypeId { get; set; }
            public Guid AssetObjectId { get; set; }
            public Guid ServiceTypeId { get; set; }
            public Guid ServiceObjectId { get; set; }
            public Guid AssetAffectedTypeId { get; set; }
            public Guid AssetAffectedObjectId { get; set; }
            public Guid ServiceAffectedTypeId { get; set; }
            public Guid ServiceAffectedObjectId { get; set; }
        }

        #endregion
    }
}
