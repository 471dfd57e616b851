/*
 * Keeps the stored per-device, per-assignment-group rollout figures in step with freshly
 * calculated installed and total counts. Calculate or CalculateByGroups first loads assignment
 * groups. ProcessInfos then reads the entries already stored for those groups, deletes duplicates,
 * recalculates every device's figures group by group, and diffs both sets with the equality
 * comparer into inserts, updates and deletes. These are bucketed by device ObjectID and written
 * per device by loading the device object locked for update, editing its fragment table and
 * calling Update. The three query containers are built once and reused, and each query first
 * overwrites its filter.
 */
using Valnonex.Common;
using Valnonex.UEMConsole.BizLogic.Helpers;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using COMMON = Valnonex.UEMConsole.Common;
using SPS = talnerex.SPS.DataLayer;
using SPSCommand = talnerex.SPS.DataLayer.Command;
using SPSTransaction = talnerex.SPS.DataLayer.Transaction;
using Col = Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs;


namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress
{
    public class ServiceStoreDeviceRolloutProgressPerAssignmentGroupService : IServiceStoreDeviceRolloutProgressPerAssignmentGroupService
    {
        #region Fields

        /// <summary>
        /// Type name resolved to a type ID when the device object whose fragment rows are edited is
        /// loaded.
        /// </summary>
        private const string DEVICES_TYPE = "SPSComputerType";


        /// <summary>
        /// Device query that yields each device's calculated installed and total counts for one
        /// group; its filter and expression parameters are reset for each group in
        /// GetDevicesRolloutProgressPerAssignmentGroup.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain> _deviceRolloutProgressPerAssignmentGroupCalculatedContainer;
        /// <summary>
        /// Group query returning ID and ObjectID pairs; each call sets WhereClause first, and an
        /// empty clause is used when all groups are wanted.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMGroupSimpleModel> _assignmentGroupIdsContainer;
        /// <summary>
        /// Query over the stored per-device-per-group entries, shared by Get and GetByGroups, which
        /// each rewrite its WhereClause before executing.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain> _uemDeviceInfoInAssignmentGroupClassContainer;

        /// <summary>
        /// Decides which calculated and stored entries count as the same entry, so the Intersect
        /// and Except split into updates, inserts and deletes depends entirely on it.
        /// </summary>
        private IEqualityComparer<UEMRolloutProgressPerAssignmentGroupDomain> _uemRolloutProgressPerAssignmentGroupDomainComparer;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Every container pairs a row selector with its column list, so later queries only change
        /// filters and parameters on these shared instances.
        /// </summary>
        public ServiceStoreDeviceRolloutProgressPerAssignmentGroupService()
        {
            _uemRolloutProgressPerAssignmentGroupDomainComparer = new UEMRolloutProgressPerAssignmentGroupEqualityComparer();

            InitDeviceRolloutProgressPerAssignmentGroupCalculatedContainer();

            InitAssignmentGroupIdsContainer();

            InitUEMDeviceInfoInAssignmentGroupClassContainer();
        }

       

        private void InitDeviceRolloutProgressPerAssignmentGroupCalculatedContainer()
        {
            Func<DataRow, UEMRolloutProgressPerAssignmentGroupDomain> selector = (row) =>
            {
                // A DBNull count stays null rather than zero, so a missing value is kept apart
                // from a real count of 0.
                int? installed = row[Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInTargetGroupCalculated] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInTargetGroupCalculated]);

                int? total = row[Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInTargetGroupCalculated] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInTargetGroupCalculated]);

                decimal? progress = null;
                // Progress is set only when both counts exist and total is positive, which keeps
                // division by zero out; otherwise it stays null.
                if (installed != null && total != null && total > 0)
                {
                    // The division is done in decimal, so fractions survive: installed 3 and total
                    // 8 give 300 / 8 = 37.5, not 37.
                    progress = (decimal)(100 * installed) / total;
                }

                // ID is left as the default Guid because a calculated entry has no stored row yet;
                // the group fields are filled in afterwards by
                // GetDevicesRolloutProgressPerAssignmentGroup.
                var result = new UEMRolloutProgressPerAssignmentGroupDomain()
                {
                    ObjectID = ConvertHelper.ParseGuid(row[Col.SPSComputerClassBaseColumnDefinitions.ObjectID]),
                    ID = default(Guid),
                    RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain()
                    {
                        Installed = installed,
                        Total = total,
                        Progress = progress
                    }
                };

                return result;
            };

            // The column list must include both calculated columns, since their expression
            // parameters are supplied per group under those same names.
            _deviceRolloutProgressPerAssignmentGroupCalculatedContainer = new ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain>(
               COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.DEVICES,
               new List<string>() {
                        Col.SPSComputerClassBaseColumnDefinitions.ObjectID,
                        Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInTargetGroupCalculated,
                        Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInTargetGroupCalculated },
               selector
            );
        }
       

        private void InitAssignmentGroupIdsContainer()
        {
            // Maps each group row to the pair of its ID and ObjectID used later in filters and
            // expression parameters.
            Func<DataRow, UEMGroupSimpleModel> selector = (row) =>
            {
                return new UEMGroupSimpleModel()
                {
                    ID = ConvertHelper.ParseGuid(row[Col.UEMGroupAssignmentClassColumnDefinitions.ID]),
                    ObjectID = ConvertHelper.ParseGuid(row[Col.UEMGroupAssignmentClassColumnDefinitions.ObjectID])
                };
            };

            _assignmentGroupIdsContainer = new ServiceStoreASQLQueryContainer<UEMGroupSimpleModel>(
                COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.ASSIGNMENT_GROUPS,
                new List<string>() {
                        Col.UEMGroupAssignmentClassColumnDefinitions.ID,
                       Col.UEMGroupAssignmentClassColumnDefinitions.ObjectID },
                selector
            );
        }

        private void InitUEMDeviceInfoInAssignmentGroupClassContainer()
        {
            // Maps stored fragment rows back to domain entries, including the row ID that deletes
            // match on and the IsErrorOccured flag.
            Func<DataRow, UEMRolloutProgressPerAssignmentGroupDomain> selector = (row) =>
            {
                var result = new UEMRolloutProgressPerAssignmentGroupDomain()
                {
                    ID = ConvertHelper.ParseGuid(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.ID]),
                    AssignmentGroupID = ConvertHelper.ParseGuid(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroup]),
                    AssignmentGroupObjectID = ConvertHelper.ParseGuid(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroupObjectID]),
                    ObjectID = ConvertHelper.ParseGuid(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.ObjectID]),
                    RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain() {

                        Installed = row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Installed] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Installed]),
                        Progress = row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Progress] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Progress]),
                        Total = row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Total] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Total]),
                        IsErrorOccured = ConvertHelper.ParseBool(row[Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.IsErrorOccured])
                    }
                };

                return result;
            };

            _uemDeviceInfoInAssignmentGroupClassContainer = new ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain>(
                COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.DEVICE_INFO_IN_ASSIGNMENT_GROUP,
                new List<string>() {
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.ObjectID,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.ID,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Total,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Installed,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.Progress,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.IsErrorOccured,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroup,
                            Col.UEMDeviceInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroupObjectID },
                selector
            );
        }

        /// <summary>
        /// ID is passed into the calculated expressions and used in the device filter; ObjectID is
        /// used to filter stored entries by group.
        /// </summary>
        private class UEMGroupSimpleModel
        {
            public Guid ID { get; set; }

            public Guid ObjectID { get; set; }
        }

        #endregion Ctor

        #region Public Interface Methods

        /// <summary>
        /// With no filter every assignment group is recalculated.
        /// </summary>
        public void Calculate()
        {
            var allAssignmentGroups = GetAssignmentGroupSimpleModels();

            ProcessInfos(allAssignmentGroups);
        }

        public void CalculateByGroups(IEnumerable<Guid> groupObjIds)
        {
            // A null or empty list returns at once, before any group query runs.
            if (groupObjIds == null || groupObjIds.Count() == 0) return;

            var requestedAssignmentGroups = GetAssignmentGroupSimpleModels(groupObjIds);

            ProcessInfos(requestedAssignmentGroups);
        }

        private void ProcessInfos(IEnumerable<UEMGroupSimpleModel> assignmentGroupSimpleModels)
        {
            // The lock object is static, so ProcessInfos calls on every instance run one at a time
            // and their device updates do not interleave.
            lock (lockObject)
            {
                try
                {
                    // When no group matched there is nothing to diff; the lock statement still
                    // releases the lock on this early return.
                    if (!assignmentGroupSimpleModels.Any()) return;

                    var existingInfos = GetByGroups(assignmentGroupSimpleModels.Select(x => x.ObjectID));

                    // A device should hold one entry per group, so entries are keyed by the pair
                    // of AssignmentGroupID and ObjectID.
                    var existingInfosGrouped = existingInfos.GroupBy(x => new { x.AssignmentGroupID, x.ObjectID });

                    var existingInfosToProcess = existingInfosGrouped.Select(x => x.First()).ToList();

                    // Example: three stored entries for the same device and group leave the first
                    // for processing and put the other two here.
                    var existingInfoDuplicates = existingInfosGrouped.SelectMany(x => x.Skip(1)).ToList();

                    // Duplicates are removed before the diff, so only the kept first entry is
                    // compared and possibly updated.
                    ProcessDeviceInfosPerAssignmentGroupsExistingDuplicates(existingInfoDuplicates);

                    ProcessDeviceInfosPerAssignmentGroupsExisting(existingInfosToProcess, assignmentGroupSimpleModels);
                }
                catch (Exception exc)
                {
                    // The error is written to debug output and rethrown unchanged, so callers
                    // still see the original exception.
                    System.Diagnostics.Debug.WriteLine("ServiceStoreDeviceRolloutProgressPerAssignmentGroupService: Calculate: occured an error with message: {0}", exc.ToString());
                    throw;
                }
            }
        }

        private void ProcessDeviceInfosPerAssignmentGroupsExistingDuplicates(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> infos)
        {
            var infosToRemove = infos;

            // Only the delete list is given; GetGroups skips null lists, so every entry here
            // becomes a delete bucketed by device.
            var groups = GetGroups(null, null, infosToRemove);

            foreach (var deviceRolloutProgressPerAssignmentGroupGroupedByDeviceObjId in groups)
            {
                ProcessDeviceRolloutProgressPerAssignmentGroup(deviceRolloutProgressPerAssignmentGroupGroupedByDeviceObjId.Key, deviceRolloutProgressPerAssignmentGroupGroupedByDeviceObjId);
            }
        }

        private void ProcessDeviceInfosPerAssignmentGroupsExisting(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> infos, IEnumerable<UEMGroupSimpleModel> assignmentGroupSimpleModels)
        {
            var calculatedInfos = new List<UEMRolloutProgressPerAssignmentGroupDomain>();

            // One device query runs for each group, and its results are collected into one
            // calculated list.
            foreach (var uemGroupSimpleModel in assignmentGroupSimpleModels)
            {
                var deviceRolloutProgressPerAssignmentGroup = GetDevicesRolloutProgressPerAssignmentGroup(uemGroupSimpleModel);
                calculatedInfos.AddRange(deviceRolloutProgressPerAssignmentGroup);
            }

            // Intersect yields elements from the first sequence, so updates carry the freshly
            // calculated values rather than the stored ones.
            var intersection = calculatedInfos.Intersect(infos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();


            // Calculated entries without a stored match become inserts; stored entries without a
            // calculated match, for example a device the group query no longer returns, become
            // deletes.
            var exceptForUpdate = calculatedInfos.Except(infos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();
            var exceptForRemove = infos.Except(calculatedInfos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();




            // Inserts, updates and deletes are merged into per-device buckets, so each device
            // object is loaded and saved once.
            var groups = GetGroups(exceptForUpdate, intersection, exceptForRemove);

            foreach (var deviceRolloutProgressPerAssignmentGroup in groups)
            {
                ProcessDeviceRolloutProgressPerAssignmentGroup(deviceRolloutProgressPerAssignmentGroup.Key, deviceRolloutProgressPerAssignmentGroup);
            }
        }

        /// <summary>
        /// Tags each entry with its action and groups all of them by device ObjectID; a null list
        /// adds nothing.
        /// </summary>
        private IEnumerable<IGrouping<Guid, UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails>> GetGroups(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfosToInsert, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfosToUpdate, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfosToRemove)
        {
            List<UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails> values = new List<UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails>();

            if (deviceInfosToInsert != null)
            {
                values.AddRange(deviceInfosToInsert.Select(x => new UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails() { UEMDeviceRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Insert }));
            }

            if (deviceInfosToUpdate != null)
            {
                values.AddRange(deviceInfosToUpdate.Select(x => new UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails() { UEMDeviceRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Update }));
            }

            if (deviceInfosToRemove != null)
            {
                values.AddRange(deviceInfosToRemove.Select(x => new UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails() { UEMDeviceRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Delete }));
            }

            return values.GroupBy(x => x.UEMDeviceRolloutProgressPerAssignmentGroupDomain.ObjectID);
        }

        private IEnumerable<UEMGroupSimpleModel> GetAssignmentGroupSimpleModels()
        {
            // Clearing the clause makes sure a filter left by an earlier call does not carry over.
            _assignmentGroupIdsContainer.WhereClause = string.Empty;

            return ServiceStoreASQLQueryExecutor.Execute<UEMGroupSimpleModel>(_assignmentGroupIdsContainer);
        }

        private IEnumerable<UEMGroupSimpleModel> GetAssignmentGroupSimpleModels(IEnumerable<Guid> groupObjIds)
        {
            // Each GUID is quoted and comma-joined: two IDs a and b become "'a','b'", giving
            // "[Expression-ObjectID] in ('a','b')".
            var groups = string.Join(",", groupObjIds.Select((id) => string.Format("'{0}'", id)));
            _assignmentGroupIdsContainer.WhereClause = string.Format("[Expression-ObjectID] in ({0})", groups);

            return ServiceStoreASQLQueryExecutor.Execute<UEMGroupSimpleModel>(_assignmentGroupIdsContainer);
        }

        private IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetDevicesRolloutProgressPerAssignmentGroup(UEMGroupSimpleModel uemGroupSimpleModel)
        {
            // Both calculated columns take the group ID as their parameter, so the counts refer to
            // this group only.
            _deviceRolloutProgressPerAssignmentGroupCalculatedContainer.ParamsForExpressions = new Dictionary<string, object[]>()
            {
                { Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInTargetGroupCalculated,
                                new object[] { uemGroupSimpleModel.ID } },
                { Col.SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInTargetGroupCalculated,
                                new object[] { uemGroupSimpleModel.ID } }
            };

            // Restricts the device query to devices linked to this group.
            _deviceRolloutProgressPerAssignmentGroupCalculatedContainer.WhereClause = string.Format("GroupAssignments.[ID] = '{0}'", uemGroupSimpleModel.ID);

            var deviceRolloutProgressPerAssignmentGroups = ServiceStoreASQLQueryExecutor.Execute<UEMRolloutProgressPerAssignmentGroupDomain>(_deviceRolloutProgressPerAssignmentGroupCalculatedContainer).ToList();

            // Calculated rows do not carry their group, so it is attached here; the comparer, the
            // update lookup and the row mapping rely on AssignmentGroupID.
            foreach (var item in deviceRolloutProgressPerAssignmentGroups)
            {
                item.AssignmentGroupID = uemGroupSimpleModel.ID;
                item.AssignmentGroupObjectID = uemGroupSimpleModel.ObjectID;
            } 

            return deviceRolloutProgressPerAssignmentGroups;
        }

        private void ProcessDeviceRolloutProgressPerAssignmentGroup(Guid deviceObjId, IEnumerable<UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails> deviceInfos)
        {
            // Count enumerates the bucket; an empty one returns without loading the device.
            if (deviceInfos == null || deviceInfos.Count() == 0) return;

            // Loads the device with every fragment, without security checks and locked for update,
            // so the edits below are written against the locked object.
            var objectRequest = new SPS.ObjectRequest(SPS.SPSDataEngineSchemaReader.TypeGetIDFromName(DEVICES_TYPE), deviceObjId, SPS.FragmentSelectOption.All)
            {
                IsSecured = SPS.Security.IsSecured.DoNotSecure,
                LockForUpdate = true
            };

            // The fragment request must be added before Load so its DataSet gets filled with the
            // device's stored entries.
            var fragmentRequest = new SPS.FragmentRequestBase(COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.DEVICE_INFO_IN_ASSIGNMENT_GROUP.ToDescriptionString(), SPS.ColumnSelectOption.LoadSomeReturnAll, string.Empty);
            objectRequest.FragmentRequestList.Add(fragmentRequest);
            objectRequest.Load();

            var user = objectRequest.SpsObject;

            // A missing or empty device object returns without changes, so that device's pending
            // actions are dropped for this run.
            if (user == null || user.IsEmpty) return;

            DataTable table = fragmentRequest.DataSet.Tables[COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.DEVICE_INFO_IN_ASSIGNMENT_GROUP.ToDescriptionString()];

            var deviceInfosToInsert = deviceInfos.Where(x => x.ActionDetails == ActionDetails.Insert).Select(x => x.UEMDeviceRolloutProgressPerAssignmentGroupDomain);

            var deviceInfosToUpdate = deviceInfos.Where(x => x.ActionDetails == ActionDetails.Update).Select(x => x.UEMDeviceRolloutProgressPerAssignmentGroupDomain);

            var deviceInfosToRemove = deviceInfos.Where(x => x.ActionDetails == ActionDetails.Delete).Select(x => x.UEMDeviceRolloutProgressPerAssignmentGroupDomain);

            // Updates look up rows with Single on group and ObjectID, and running them before
            // inserts means only rows loaded from storage are searched.
            UpdateDeviceInfosFromRowCollection(table, deviceInfosToUpdate);

            InsertDeviceInfosToRowCollection(table, deviceInfosToInsert);

            // Deletes run last and only mark rows, so earlier lookups still see them.
            RemoveDeviceInfosFromRowCollection(table, deviceInfosToRemove);

            // Nothing for this device is saved until Update is called here.
            user.Update();
        }

        private void InsertDeviceInfosToRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfos)
        {
            foreach (var deviceInfo in deviceInfos)
            {
                // A new row takes the table's schema; the mapping gives it a fresh ID when its ID
                // is DBNull.
                DataRow row = table.NewRow();

                MapUEMDeviceRolloutProgressPerAssignmentGroupToRow(deviceInfo, row);

                table.Rows.Add(row);
            }
        }

        private void RemoveDeviceInfosFromRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfos)
        {
            // Deletes match on row ID, which stored entries read through the query container
            // carry.
            var deviceInfoIds = deviceInfos.Select(x => x.ID).ToList();

            // Matching rows are collected first, so deleting does not change the collection while
            // it is being enumerated.
            var rowsForDelete = table.Rows.OfType<DataRow>()
                .Where(row => deviceInfoIds.Contains(ConvertHelper.ParseGuid(row["ID"])))
                .ToList();

            foreach (var row in rowsForDelete)
            {
                // Delete marks loaded rows as deleted, and the later Update on the device object
                // persists that.
                row.Delete();
            }
        }

        private void UpdateDeviceInfosFromRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> deviceInfos)
        {
            foreach (var deviceInfo in deviceInfos)
            {
                // Single throws when no row or more than one row matches; update entries come from
                // the calculated side and have no row ID, so they are matched by group and device.
                var rowToUpdate = table.Rows.OfType<DataRow>().Single(row => deviceInfo.AssignmentGroupID == ConvertHelper.ParseGuid(row["UEMAssignmentGroup"]) && deviceInfo.ObjectID == ConvertHelper.ParseGuid(row["Expression-ObjectID"]));

                MapUEMDeviceRolloutProgressPerAssignmentGroupToRow(deviceInfo, rowToUpdate);
            }
        }

        private void MapUEMDeviceRolloutProgressPerAssignmentGroupToRow(UEMRolloutProgressPerAssignmentGroupDomain item, DataRow row)
        {
            // An existing ID is kept, so updated rows keep their identity and only rows lacking
            // one get a new Guid.
            Guid? id = row["ID"] == DBNull.Value ? null : (Guid?)ConvertHelper.ParseGuid(row["ID"]);
            if (id == null)
            {
                row["ID"] = Guid.NewGuid();
            }

            // Writes the device ObjectID into the column that ties the row to the device type.
            row["UsedInTypeSPSComputerType"] = item.ObjectID;
            // Null counts and progress are written as DBNull, and non-null values are boxed
            // through the object cast in each conditional.
            row["Installed"] = item.RolloutProgressValues.Installed != null ? item.RolloutProgressValues.Installed : (object)DBNull.Value;
            row["Total"] = item.RolloutProgressValues.Total != null ? item.RolloutProgressValues.Total : (object)DBNull.Value;
            row["Progress"] = item.RolloutProgressValues.Progress != null ? item.RolloutProgressValues.Progress : (object)DBNull.Value;
            row["UEMAssignmentGroup"] = item.AssignmentGroupID;
        }

        /// <summary>
        /// Reverse of the row mapping; it reads the device from "Expression-ObjectID" and also
        /// reads IsErrorOccured, which the row mapping does not write.
        /// </summary>
        private UEMRolloutProgressPerAssignmentGroupDomain MapRowToUEMDeviceRolloutProgressPerAssignmentGroup(DataRow row)
        {
            var result = new UEMRolloutProgressPerAssignmentGroupDomain()
            {
                ID = ConvertHelper.ParseGuid(row["ID"]),
                ObjectID = ConvertHelper.ParseGuid(row["Expression-ObjectID"]),
                AssignmentGroupID = ConvertHelper.ParseGuid(row["UEMAssignmentGroup"]),
                RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain()
                {
                    Installed = row["Installed"] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row["Installed"]),
                    Progress = row["Progress"] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row["Progress"]),
                    Total = row["Total"] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row["Total"]),
                    IsErrorOccured = ConvertHelper.ParseBool(row["IsErrorOccured"])
                }
            };

            return result;
        }

        /// <summary>
        /// Wraps the isolation level, ReadCommitted by default, in scope options with the Required
        /// scope option.
        /// </summary>
        private SPSTransaction.SPSTransactionScope CreateNewTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            var option = new SPSTransaction.SPSTransactionOptions(isolationLevel);
            return new SPSTransaction.SPSTransactionScope(SPSTransaction.SPSTransactionScopeOption.Required, option);
        }

        /// <summary>
        /// Action tag attached to each entry before bucketing;
        /// ProcessDeviceRolloutProgressPerAssignmentGroup splits buckets back apart by it.
        /// </summary>
        private enum ActionDetails { Insert = 0, Update = 1, Delete = 2 }

        /// <summary>
        /// Pairs an entry with its action, so inserts, updates and deletes can share one list
        /// grouped by device.
        /// </summary>
        private class UEMDeviceRolloutProgressPerAssignmentGroupDomainActionDetails
        {
            public UEMRolloutProgressPerAssignmentGroupDomain UEMDeviceRolloutProgressPerAssignmentGroupDomain { get; set; }

            public ActionDetails ActionDetails { get; set; }
        }

        #endregion Public Methods

        #region Public Interface Methods

        public void Clean()
        {
            // Complete runs only after the command returns, so an exception from Execute leaves
            // the scope uncompleted.
            using (var transaction = CreateNewTransaction(IsolationLevel.ReadCommitted))
            {
                // The table name is the description string of DEVICE_INFO_IN_ASSIGNMENT_GROUP, the
                // same name used for the fragment request, and the statement deletes every row of
                // it.
                string query = string.Format("\r\n                    DELETE FROM {0}", COMMON.Models.Enums.ServiceStore.ServiceStoreDataDefinitions.DEVICE_INFO_IN_ASSIGNMENT_GROUP.ToDescriptionString());

                var command = new SPSCommand.DirectDbCommand(query);

                command.Execute();

                transaction.Complete();
            }
        }

        public IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> Get()
        {
            // The clause is cleared so a group filter left by GetByGroups does not limit this
            // query.
            _uemDeviceInfoInAssignmentGroupClassContainer.WhereClause = string.Empty;

            return ServiceStoreASQLQueryExecutor.Execute<UEMRolloutProgressPerAssignmentGroupDomain>(_uemDeviceInfoInAssignmentGroupClassContainer);
        }

        public IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetByGroups(IEnumerable<Guid> groupObjIds)
        {
            var groups = string.Join(",", groupObjIds.Select((id) => string.Format("'{0}'", id)));
            // Filters stored entries through their UEMAssignmentGroup reference by group ObjectID,
            // built with the same quoting as GetAssignmentGroupSimpleModels.
            _uemDeviceInfoInAssignmentGroupClassContainer.WhereClause = string.Format("UEMAssignmentGroup.[Expression-ObjectID] in ({0})", groups);

            return ServiceStoreASQLQueryExecutor.Execute<UEMRolloutProgressPerAssignmentGroupDomain>(_uemDeviceInfoInAssignmentGroupClassContainer);
        }

        #endregion Public Interface Methods
        /// <summary>
        /// Static, so one lock is shared by every instance of this service.
        /// </summary>
        private static Object lockObject = new Object();
    }
}
