/*
 * Keeps a stored table of rollout progress per service object and assignment group in step with
 * figures computed live by a query. For each assignment group it reads the stored rows, deletes
 * surplus rows that share an assignment group and object, and computes fresh installed, total and
 * progress values per service object. Comparing the two sets decides which rows to insert, update
 * or delete. The changes are then written back one service object at a time through that object's
 * loaded fragment table. The three query containers are built once in the constructor and reused,
 * so each query method sets their filter just before executing.
 */
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;
using Valnonex.UEMConsole.Common.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConvertHelper = Valnonex.Common.ConvertHelper;
using DataRow = System.Data.DataRow;
using DataRowCollection = System.Data.DataRowCollection;
using DataSet = System.Data.DataSet;
using DataTable = System.Data.DataTable;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Security;
using talnerex.SPS.DataLayer.Command;
using UEMRolloutProgressPerAssignmentGroupDomain = Valnonex.UEMConsole.Domain.Models.RolloutProgress.UEMRolloutProgressPerAssignmentGroupDomain;
using Valnonex.UEMConsole.BizLogic.Helpers;
using Valnonex.UEMConsole.Domain.Models;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress
{
    /// <summary>
    /// Exposes a full recalculation, a recalculation limited to given groups, and reads and a full
    /// delete of the stored rows; only the recalculation paths write row by row.
    /// </summary>
    public class ServiceStoreObjectRolloutProgressPerAssignmentGroupService : IServiceStoreObjectRolloutProgressPerAssignmentGroupService
    {
        /// <summary>
        /// Type name that is resolved to a type id when each service object is loaded for editing.
        /// </summary>
        private const string OBJECTS_TYPE = "SPSArticleTypeService";

        #region Fields

        /// <summary>
        /// Static, so recalculations are serialized across every instance of this service in the
        /// process, not just within one.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Runs the live calculation query for one assignment group at a time; its parameters and
        /// filter are overwritten on each call.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain> _uemObjectRolloutProgressPerAssignmentGroupCalculatedContainer;

        /// <summary>
        /// Reads assignment group ID and ObjectID pairs; its filter is either cleared or set to a
        /// list of group object ids before each run.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMGroupSimpleModel> _assignmentGroupIdsContainer;

        /// <summary>
        /// Reads the stored per-group rows; shared by Get and GetByGroups, which each reset its
        /// filter.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain> _uemObjectInfoInAssignmentGroupClassContainer;

        /// <summary>
        /// Decides when a computed row and a stored row count as the same entry in the set
        /// operations that choose inserts, updates and deletes.
        /// </summary>
        private IEqualityComparer<UEMRolloutProgressPerAssignmentGroupDomain> _uemRolloutProgressPerAssignmentGroupDomainComparer;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds the comparer and all three containers up front, since every public method relies
        /// on them being ready.
        /// </summary>
        public ServiceStoreObjectRolloutProgressPerAssignmentGroupService()
        {
            _uemRolloutProgressPerAssignmentGroupDomainComparer = new UEMRolloutProgressPerAssignmentGroupEqualityComparer();
            InitUEMObjectRolloutProgressPerAssignmentGroupCalculatedContainer();
            InitAssignmentGroupIdsContainer();
            InitUEMObjectInfoInAssignmentGroupClassContainer();
        }

        #endregion Constructors

        #region Private Methods

        private void InitUEMObjectInfoInAssignmentGroupClassContainer()
        {
            // Nullable numeric columns map DBNull to null rather than zero, so an unknown count
            // stays distinct from a count of 0.
            Func<DataRow, UEMRolloutProgressPerAssignmentGroupDomain> mapToObject =
                row => new UEMRolloutProgressPerAssignmentGroupDomain()
                {
                    ID = ConvertHelper.ParseGuid(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.ID]),
                    AssignmentGroupID = ConvertHelper.ParseGuid(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroup]),
                    AssignmentGroupObjectID = ConvertHelper.ParseGuid(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroupObjectID]),
                    ObjectID = ConvertHelper.ParseGuid(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.ObjectID]),
                    RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                    {
                        Installed = row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Installed] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Installed]),
                        Progress = row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Progress] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Progress]),
                        Total = row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Total] == DBNull.Value ? null : (int?)ConvertHelper.ParseInt(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.Total]),
                        IsErrorOccured = ConvertHelper.ParseBool(row[UEMObjectInfoInAssignmentGroupColumnDefinitions.IsErrorOccured])
                    }
                };

            // The column list names what the query selects; mapToObject reads only these columns
            // from each row.
            _uemObjectInfoInAssignmentGroupClassContainer = new ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain>(ServiceStoreDataDefinitions.UEMObjectInfoInGroup, new List<string>()
            {
                UEMObjectInfoInAssignmentGroupColumnDefinitions.ObjectID,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.ID,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.Total,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.Installed,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.Progress,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.IsErrorOccured,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroup,
                UEMObjectInfoInAssignmentGroupColumnDefinitions.UEMAssignmentGroupObjectID
            }, mapToObject);
        }

        private void InitAssignmentGroupIdsContainer()
        {
            // ID feeds the calculation parameters and the GroupAssignments filter, while ObjectID
            // is what the stored rows and the group filter are matched on.
            Func<DataRow, UEMGroupSimpleModel> mapToObject =
               row => new UEMGroupSimpleModel
               {
                   ID = ConvertHelper.ParseGuid(row[UEMGroupAssignmentClassColumnDefinitions.ID]),
                   ObjectID = ConvertHelper.ParseGuid(row[UEMGroupAssignmentClassColumnDefinitions.ObjectID])
               };

            _assignmentGroupIdsContainer = new ServiceStoreASQLQueryContainer<UEMGroupSimpleModel>(ServiceStoreDataDefinitions.UEMGroupAssignmentClass, new List<string>()
            {
                 UEMGroupAssignmentClassColumnDefinitions.ID,
                 UEMGroupAssignmentClassColumnDefinitions.ObjectID
            }, mapToObject);
        }

        private void InitUEMObjectRolloutProgressPerAssignmentGroupCalculatedContainer()
        {
            // Builds one entry per service object from the computed counts; the group ids are not
            // in these rows and are filled in by the caller.
            Func<DataRow, UEMRolloutProgressPerAssignmentGroupDomain> mapToObject =
                row =>
                {
                    int? installedCount = row[SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInTargetGroupCalculated] == DBNull.Value ? (int?)null : (int?)ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInTargetGroupCalculated]);
                    int? assignedCount = row[SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInTargetGroupCalculated] == DBNull.Value ? (int?)null : (int?)ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInTargetGroupCalculated]);
                    decimal? progress = null;
                    // Progress is left null when either count is missing or the total is zero,
                    // which also avoids dividing by zero.
                    if (installedCount != null && assignedCount != null && assignedCount > 0)
                    {
                        // Computed in decimal as a percentage, for example 3 installed of 4 gives
                        // 300 / 4 = 75; 1 of 3 gives a fraction near 33.33 with no rounding here.
                        decimal dividend = 100 * (int)installedCount;
                        decimal divisor = (int)assignedCount;
                        progress = dividend / divisor;
                    }

                    // ID is left empty here; a real ID is given only when the entry is inserted as
                    // a new row.
                    return new UEMRolloutProgressPerAssignmentGroupDomain
                    {
                        ObjectID = ConvertHelper.ParseGuid(row[SPSArticleClassBaseColumnDefinitions.ObjectID]),
                        ID = default(System.Guid),
                        RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                        {
                            Installed = installedCount,
                            Total = assignedCount,
                            Progress = progress,
                        }
                    };
                };


            _uemObjectRolloutProgressPerAssignmentGroupCalculatedContainer = new ServiceStoreASQLQueryContainer<UEMRolloutProgressPerAssignmentGroupDomain>(ServiceStoreDataDefinitions.UEMObjectsForCalculateAssignmentGroupsProgress, new List<string>()
            {
                SPSArticleClassBaseColumnDefinitions.ObjectID,
                SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInTargetGroupCalculated,
                SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInTargetGroupCalculated,
            }, mapToObject);
        }

        #endregion Private Methods

        /// <summary>
        /// Recalculates every assignment group that the unfiltered group query returns.
        /// </summary>
        public void Calculate()
        {
            var assignmentGroupSimpleModels = GetAssignmentGroupSimpleModels();

            ProcessInfos(assignmentGroupSimpleModels);
        }

        #region Implementation of IServiceStoreObjectRolloutProgressPerAssignmentGroupService

        /// <summary>
        /// Removes every stored row of the per-group table in one statement, committed only if
        /// Complete is reached without an exception.
        /// </summary>
        public void Clean()
        {
            using (SPSTransactionScope transaction = CreateNewTransaction())
            {
                string sql = $@"
                    DELETE FROM {ServiceStoreDataDefinitions.UEMObjectInfoInGroup.ToDescriptionString()}";

                DirectDbCommand cmd = new DirectDbCommand(sql);
                cmd.Execute();
                transaction.Complete();
            }
        }

        /// <summary>
        /// Clears any filter left by GetByGroups so all stored rows are returned.
        /// </summary>
        public IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> Get()
        {
            _uemObjectInfoInAssignmentGroupClassContainer.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(_uemObjectInfoInAssignmentGroupClassContainer);
        }

        /// <summary>
        /// A null or empty list does nothing, which also keeps an empty IN list out of the filter.
        /// </summary>
        public void CalculateByGroups(IEnumerable<Guid> groupObjIds)
        {
            if (groupObjIds == null || groupObjIds.Count() == 0) return;

            var assignmentGroupSimpleModels = GetAssignmentGroupSimpleModels(groupObjIds);

            ProcessInfos(assignmentGroupSimpleModels);
        }

        /// <summary>
        /// Clears any filter left by the group-restricted overload so every group is read.
        /// </summary>
        private IEnumerable<UEMGroupSimpleModel> GetAssignmentGroupSimpleModels()
        {
            _assignmentGroupIdsContainer.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(_assignmentGroupIdsContainer);
        }

        private IEnumerable<UEMGroupSimpleModel> GetAssignmentGroupSimpleModels(IEnumerable<Guid> groupObjIds)
        {
            // Builds a quoted, comma-separated list, for example two ids give 'a','b' inside the
            // IN clause.
            var inSql = string.Join(",", groupObjIds.Select(id => string.Format("'{0}'", id)));
            _assignmentGroupIdsContainer.WhereClause = $"[Expression-ObjectID] in ({inSql})";
            return ServiceStoreASQLQueryExecutor.Execute(_assignmentGroupIdsContainer);
        }

        private void ProcessInfos(IEnumerable<UEMGroupSimpleModel> assignmentGroupSimpleModels)
        {
            // Holds the static lock for the whole read-compare-write sequence so two runs cannot
            // interleave their changes to the same groups.
            lock (lockObject)
            {
                // Any failure ends processing for this run, and the exception is passed on.
                // Changes already written for earlier service objects stay in place.
                if (!assignmentGroupSimpleModels.Any()) return;

                // Stored rows are fetched by the groups' ObjectID values, not by their ID values.
                var existingInfos = GetByGroups(assignmentGroupSimpleModels.Select(x => x.ObjectID));
                // Rows sharing the same assignment group and object form one group; for example
                // three rows for one pair give one kept row and two surplus ones.
                var existingInfoPerGroup = existingInfos.GroupBy(x => new { _ = x.AssignmentGroupID, __ = x.ObjectID });
                var existingInfosFiltered = existingInfoPerGroup.Select(x => x.First()).ToList();
                // Every row after the first in each pair is surplus and will be deleted.
                var existingInfosDuplicates = existingInfoPerGroup.SelectMany(x => x.Skip(1)).ToList();

                // Surplus rows are deleted first, so the later comparison sees only one stored row
                // per pair.
                ProcessUEMObjectInfosPerAssignmentGroupsExistingDuplicates(existingInfosDuplicates);
                ProcessUEMObjectInfosPerAssignmentGroupsExisting(existingInfosFiltered, assignmentGroupSimpleModels);
            }
        }

        /// <summary>
        /// Passes all entries as deletions, grouped by the service object they belong to.
        /// </summary>
        private void ProcessUEMObjectInfosPerAssignmentGroupsExistingDuplicates(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> infos)
        {
            var actionGroups = GetGroups(null, null, infos);

            foreach (var action in actionGroups)
            {
                ProcessUEMObjectRolloutProgressPerAssignmentGroup(action.Key, action);
            }
        }

        /// <summary>
        /// Computes fresh values for every group, then sorts entries into inserts, updates and
        /// deletes against the stored rows.
        /// </summary>
        private void ProcessUEMObjectInfosPerAssignmentGroupsExisting(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> infos, IEnumerable<UEMGroupSimpleModel> assignmentGroupSimpleModels)
        {
            List<UEMRolloutProgressPerAssignmentGroupDomain> calculatedInfos = new List<UEMRolloutProgressPerAssignmentGroupDomain>();

            foreach (var assignmentGroup in assignmentGroupSimpleModels)
            {
                var uemGroupInfos = GetUEMObjectRolloutProgressPerAssignmentGroup(assignmentGroup);
                calculatedInfos.AddRange(uemGroupInfos);
            }

            // Entries present on both sides; Intersect yields items from the computed list, so the
            // stored row is overwritten with the fresh values.
            var induplicatesPerAssignmentGroupExisting = calculatedInfos.Intersect(infos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();
            // Computed entries with no stored counterpart, passed to GetGroups as insertions.
            var existingDuplicatesPerAssignmentGroupExisting = calculatedInfos.Except(infos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();
            // Stored entries with no computed counterpart, passed as deletions; their stored ID is
            // what the removal matches on.
            var calculatedInfosPerAssignmentGroupNew = infos.Except(calculatedInfos, _uemRolloutProgressPerAssignmentGroupDomainComparer).ToList();
            var actionGroups = GetGroups(existingDuplicatesPerAssignmentGroupExisting, induplicatesPerAssignmentGroupExisting, calculatedInfosPerAssignmentGroupNew);

            foreach (var action in actionGroups)
            {
                ProcessUEMObjectRolloutProgressPerAssignmentGroup(action.Key, action);
            }
        }

        /// <summary>
        /// Loads one service object locked for update, applies that object's inserts, updates and
        /// deletes to its per-group table, and saves it.
        /// </summary>
        private void ProcessUEMObjectRolloutProgressPerAssignmentGroup(Guid uemObjectObjId, IEnumerable<UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails> uemObjectInfos)
        {
            if (uemObjectInfos == null || uemObjectInfos.Count() == 0) return;

            // Resolves the type id on each call from the type name constant.
            Guid uemRolloutProgressPerAssignmentGroupDomainSpsTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName(OBJECTS_TYPE);
            var sps_object_request = new ObjectRequest(uemRolloutProgressPerAssignmentGroupDomainSpsTypeId, uemObjectObjId, FragmentSelectOption.AllMissingFragments) { IsSecured = default(talnerex.SPS.DataLayer.Security.IsSecured), LockForUpdate = true };

            // Requests the per-group table with all columns so the row mapping can read and write
            // every field it uses.
            var fragmentRequest = new FragmentRequestBase(ServiceStoreDataDefinitions.UEMObjectInfoInGroup.ToDescriptionString(), ColumnSelectOption.AllColumns, string.Empty);

            sps_object_request.FragmentRequestList.Add(fragmentRequest);

            sps_object_request.Load();
            var rowHolder = sps_object_request.SpsObject;
            // If the service object cannot be loaded, its pending changes are dropped and nothing
            // is saved for it.
            if (rowHolder == null || rowHolder.IsEmpty) return;

            var table = fragmentRequest.DataSet.Tables[ServiceStoreDataDefinitions.UEMObjectInfoInGroup.ToDescriptionString()];

            // These are lazy queries over uemObjectInfos, filtered by action when each helper
            // enumerates them.
            var uemObjectRolloutProgressPerAssignmentGroupDomainsToInsert = uemObjectInfos.Where(x => x.ActionDetails == ActionDetails.Insert).Select(x => x.UEMObjectRolloutProgressPerAssignmentGroupDomain);
            var uemObjectRolloutProgressPerAssignmentGroupDomainsToUpdate = uemObjectInfos.Where(x => x.ActionDetails == ActionDetails.Update).Select(x => x.UEMObjectRolloutProgressPerAssignmentGroupDomain);
            var uemObjectRolloutProgressPerAssignmentGroupDomainsToRemove = uemObjectInfos.Where(x => x.ActionDetails == ActionDetails.Delete).Select(x => x.UEMObjectRolloutProgressPerAssignmentGroupDomain);

            // Updates run before inserts, so their single-row lookup searches only rows loaded
            // from the store and none added in this call.
            UpdateUEMObjectInfosFromRowCollection(table, uemObjectRolloutProgressPerAssignmentGroupDomainsToUpdate);
            InsertUEMObjectInfosToRowCollection(table, uemObjectRolloutProgressPerAssignmentGroupDomainsToInsert);
            // Deletions run last; a DataRow marked deleted cannot be read, so the update lookup
            // must finish before any row is deleted.
            RemoveUEMObjectInfosFromRowCollection(table, uemObjectRolloutProgressPerAssignmentGroupDomainsToRemove);

            // Persists the inserted, changed and deleted rows of this one object; earlier objects
            // are already saved.
            rowHolder.Update();
        }

        private void InsertUEMObjectInfosToRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfos)
        {
            foreach (UEMRolloutProgressPerAssignmentGroupDomain uemObjectInfo in uemObjectInfos)
            {
                // NewRow gives a row with the table's schema; it joins the table only when added
                // below.
                DataRow uemObjectInfoInAssignmentGroupRow = table.NewRow();
                MapUEMObjectRolloutProgressPerAssignmentGroupToRow(uemObjectInfo, uemObjectInfoInAssignmentGroupRow);
                table.Rows.Add(uemObjectInfoInAssignmentGroupRow);
            }
        }

        /// <summary>
        /// Matches rows by the stored ID, so entries with an empty ID remove nothing.
        /// </summary>
        private void RemoveUEMObjectInfosFromRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfos)
        {
            var uemObjectInfoIds = uemObjectInfos.Select(x => x.ID).ToList();
            // The row list is built in full before deleting, so the table is not changed while it
            // is being scanned.
            List<DataRow> uemObjectInfoRows = table.Rows.OfType<DataRow>().Where(row => uemObjectInfoIds.Contains(ConvertHelper.ParseGuid(row["ID"]))).ToList();
            foreach (var row in uemObjectInfoRows)
            {
                row.Delete();
            }
        }

        /// <summary>
        /// Locates each row by assignment group and object id and overwrites its values in place.
        /// </summary>
        private void UpdateUEMObjectInfosFromRowCollection(DataTable table, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfos)
        {
            foreach (var uemObjectInfo in uemObjectInfos)
            {
                // Single throws if no row or more than one row matches, which ends the run for
                // this and any later objects.
                var row = table.Rows.OfType<DataRow>().Single(rows => uemObjectInfo.AssignmentGroupID == ConvertHelper.ParseGuid(rows["UEMAssignmentGroup"])
                    && uemObjectInfo.ObjectID == ConvertHelper.ParseGuid(rows["Expression-ObjectID"]));

                MapUEMObjectRolloutProgressPerAssignmentGroupToRow(uemObjectInfo, row);
            }
        }

        /// <summary>
        /// Copies the domain values onto a row, giving it an ID only when it has none, so an
        /// updated row keeps its key.
        /// </summary>
        private void MapUEMObjectRolloutProgressPerAssignmentGroupToRow(UEMRolloutProgressPerAssignmentGroupDomain item, DataRow row)
        {
            Guid? id = row["ID"] == DBNull.Value ? (Guid?)null : ConvertHelper.ParseGuid(row["ID"]);
            if (id == null)
            {
                row["ID"] = Guid.NewGuid();
            }

            // Null counts and progress are stored as DBNull so missing values stay missing in the
            // table.
            row["UsedInTypeSPSArticleTypeService"] = item.ObjectID;
            row["Installed"] = item.RolloutProgressValues.Installed ?? (object)DBNull.Value;
            row["Total"] = item.RolloutProgressValues.Total ?? (object)DBNull.Value;
            row["Progress"] = item.RolloutProgressValues.Progress ?? (object)DBNull.Value;
            row["UEMAssignmentGroup"] = item.AssignmentGroupID;
        }

        /// <summary>
        /// Tags each entry with its action and groups all of them by service object, so each object
        /// is loaded and saved once.
        /// </summary>
        private IEnumerable<IGrouping<Guid, UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails>> GetGroups(IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfosToInsert, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfosToUpdate, IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> uemObjectInfosToRemove)
        {
            List<UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails> inserts = new List<UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails>();
            if (uemObjectInfosToInsert != null)
            {
                inserts.AddRange(uemObjectInfosToInsert.Select(x => new UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails { UEMObjectRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Insert }));
            }
            if (uemObjectInfosToUpdate != null)
            {
                inserts.AddRange(uemObjectInfosToUpdate.Select(x => new UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails { UEMObjectRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Update }));
            }
            if (uemObjectInfosToRemove != null)
            {
                inserts.AddRange(uemObjectInfosToRemove.Select(x => new UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails { UEMObjectRolloutProgressPerAssignmentGroupDomain = x, ActionDetails = ActionDetails.Delete }));
            }

            // The group key is the service object id that the save step loads.
            return inserts.GroupBy(x => x.UEMObjectRolloutProgressPerAssignmentGroupDomain.ObjectID);
        }

        /// <summary>
        /// Runs the live calculation for one assignment group and returns one entry per service
        /// object in it.
        /// </summary>
        private IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetUEMObjectRolloutProgressPerAssignmentGroup(UEMGroupSimpleModel uemGroupSimpleModel)
        {
            Dictionary<string, Object[]> paramsForExpressions = new Dictionary<string, object[]>();
            // Both computed columns take the group ID as their expression parameter, so the counts
            // are scoped to this group.
            paramsForExpressions[SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInTargetGroupCalculated] = new object[] { uemGroupSimpleModel.ID };
            paramsForExpressions[SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInTargetGroupCalculated] = new object[] { uemGroupSimpleModel.ID };
            _uemObjectRolloutProgressPerAssignmentGroupCalculatedContainer.ParamsForExpressions = paramsForExpressions;

            // The filter restricts rows to service objects attached to this group ID.
            _uemObjectRolloutProgressPerAssignmentGroupCalculatedContainer.WhereClause = $"GroupAssignments.[ID] = '{uemGroupSimpleModel.ID}'";

            // ToList materializes the results so the group ids set below stay on the objects that
            // are returned.
            var uemGroupInfos = ServiceStoreASQLQueryExecutor.Execute(_uemObjectRolloutProgressPerAssignmentGroupCalculatedContainer).ToList();
            foreach (var uemGroupInfo in uemGroupInfos)
            {
                // The query rows carry no group ids, so both are stamped here to allow matching
                // against stored rows.
                uemGroupInfo.AssignmentGroupID = uemGroupSimpleModel.ID;
                uemGroupInfo.AssignmentGroupObjectID = uemGroupSimpleModel.ObjectID;
            }

            return uemGroupInfos;
        }

        /// <summary>
        /// Defaults to read committed isolation and uses the Required scope option.
        /// </summary>
        private SPSTransactionScope CreateNewTransaction(System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted)
        {
            var opts = new SPSTransactionOptions(isolationLevel);
            return new SPSTransactionScope(SPSTransactionScopeOption.Required, opts);
        }

        /// <summary>
        /// Filters stored rows by the assignment group's ObjectID, using the same quoted IN list
        /// format as the group query.
        /// </summary>
        public IEnumerable<UEMRolloutProgressPerAssignmentGroupDomain> GetByGroups(IEnumerable<Guid> groupObjIds)
        {
            var inSql = string.Join(",", groupObjIds.Select(id => string.Format("'{0}'", id)));
            _uemObjectInfoInAssignmentGroupClassContainer.WhereClause = $"UEMAssignmentGroup.[Expression-ObjectID] in ({inSql})";

            return ServiceStoreASQLQueryExecutor.Execute(_uemObjectInfoInAssignmentGroupClassContainer);
        }

        #endregion Implementation of IServiceStoreObjectRolloutProgressPerAssignmentGroupService

        #region Helper Classes

        /// <summary>
        /// Pairs an entry with the action to apply to it, so one grouped list can carry inserts,
        /// updates and deletes together.
        /// </summary>
        private class UEMObjectRolloutProgressPerAssignmentGroupDomainActionDetails
        {
            #region Properties

            public UEMRolloutProgressPerAssignmentGroupDomain UEMObjectRolloutProgressPerAssignmentGroupDomain { get; set; }

            public ActionDetails ActionDetails { get; set; }

            #endregion Properties
        }

        /// <summary>
        /// Minimal assignment group record: ID scopes the calculation query, while ObjectID matches
        /// the stored rows.
        /// </summary>
        private class UEMGroupSimpleModel
        {
            #region Properties

            public Guid ID { get; set; }

            public Guid ObjectID { get; set; }

            #endregion Properties
        }

        /// <summary>
        /// Selects which row helper handles an entry during the save step.
        /// </summary>
        private enum ActionDetails
        {
            Insert,
            Update,
            Delete
        }

        #endregion Helper Classes
    }
}
