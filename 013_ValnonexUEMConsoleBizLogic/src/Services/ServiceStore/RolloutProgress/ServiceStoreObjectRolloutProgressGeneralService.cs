/*
 * Computes rollout progress for service objects, stores it per object, and reads the stored values
 * back. One query container reads the installed and total counts in active groups and derives a
 * percentage. The other reads the Installed, Total and Progress values already stored. Calculate
 * fetches items through GetNew and passes them to Process, which writes each one into its object's
 * fragment inside its own transaction. Both containers are built once in the constructor and kept
 * as fields, so every query call first rewrites the shared WhereClause and then executes. Clean
 * removes the stored rows.
 */
namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress
{
    #region Members in Use

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Valnonex.Common;
    using Valnonex.UEMConsole.Common.Add;
    using Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName;
    using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;
    using Valnonex.UEMConsole.Common.Services.ServiceStore;
    using Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress;
    using Valnonex.UEMConsole.Domain.Models.RolloutProgress;

    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.Command;
    using talnerex.SPS.DataLayer.Transaction;

    using SPSArticleClassBaseColumnDefinitions = Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs.SPSArticleClassBaseColumnDefinitions;

    #endregion

    public class ServiceStoreObjectRolloutProgressGeneralService : IServiceStoreObjectRolloutProgressGeneralService
    {
        /// <summary>
        /// Resolved through SPSDataEngineSchemaReader.TypeGetIDFromName into the type ID used to
        /// load each object before its fragment is written.
        /// </summary>
        private const string OBJECTS_TYPE = "SPSArticleTypeService";

        /// <summary>
        /// Source for recalculation: it yields the raw active-group counts and computes progress,
        /// and it feeds Process through GetNew.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMObjectRolloutProgressGeneralDomain> _objectRolloutProgressGeneralContainerNew;
        /// <summary>
        /// Source for Get: it yields the values already persisted in the fragment, with progress
        /// taken as stored rather than recomputed.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMObjectRolloutProgressGeneralDomain> _objectRolloutProgressGeneralContainerExisting;

        /// <summary>
        /// Both containers are created here once, so later calls only change their WhereClause
        /// before executing.
        /// </summary>
        public ServiceStoreObjectRolloutProgressGeneralService()
        {
            this.InitObjectRolloutProgressGeneralContainer();
            this.InitObjectRolloutProgressGeneralContainerExisting();
        }

        private void InitObjectRolloutProgressGeneralContainerExisting()
        {
            this._objectRolloutProgressGeneralContainerExisting = new ServiceStoreASQLQueryContainer<UEMObjectRolloutProgressGeneralDomain>(
                ServiceStoreDataDefinitions.UEMObjectsStorage,
                new List<string>
                    {
                        SPSArticleClassBaseColumnDefinitions.ObjectID,
                        SPSArticleClassBaseColumnDefinitions.ID,
                        SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralInstall,
                        SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralTotal,
                        SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralProgress
                    },
                    this.MapRowToUEMObjectRolloutProgressGeneralExisting);
        }

        /// <summary>
        /// Each of the three values becomes null when the column holds DBNull and is parsed
        /// otherwise, so missing stored values come back as nulls rather than zeros.
        /// </summary>
        private UEMObjectRolloutProgressGeneralDomain MapRowToUEMObjectRolloutProgressGeneralExisting(DataRow row)
        {
            var installed = row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralInstall] == DBNull.Value
                ? (int?)null
                : ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralInstall]);
            var total = row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralTotal] == DBNull.Value
                ? (int?)null
                : ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralTotal]);
            var progress = row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralProgress] == DBNull.Value
                ? (decimal?)null
                : ConvertHelper.ParseDecimal(row[SPSArticleClassBaseColumnDefinitions.UEMObjectRolloutProgressGeneralProgress]);
            var result = new UEMObjectRolloutProgressGeneralDomain
            {
                SysObjectID = ConvertHelper.ParseGuid(row[SPSArticleClassBaseColumnDefinitions.ObjectID]),
                ID = ConvertHelper.ParseGuid(row[SPSArticleClassBaseColumnDefinitions.ID]),
                RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                {
                    Installed = installed,
                    Total = total,
                    Progress = progress
                }
            };
            return result;
        }

        private void InitObjectRolloutProgressGeneralContainer()
        {
            this._objectRolloutProgressGeneralContainerNew = new ServiceStoreASQLQueryContainer<UEMObjectRolloutProgressGeneralDomain>(
                ServiceStoreDataDefinitions.UEMObjectsStorage,
                new List<string>
                    {
                        SPSArticleClassBaseColumnDefinitions.ObjectID,
                        SPSArticleClassBaseColumnDefinitions.ID,
                        SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInActiveGroups,
                        SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInActiveGroups
                    }, 
                    this.MapRowToUEMObjectRolloutProgressGeneral);
        }

        /// <summary>
        /// Builds a domain item from live counts, deriving Progress as a percentage; for example, 3
        /// installed out of 8 gives 300 / 8m = 37.5.
        /// </summary>
        private UEMObjectRolloutProgressGeneralDomain MapRowToUEMObjectRolloutProgressGeneral(DataRow row)
        {
            var installed = row[SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInActiveGroups] == DBNull.Value
                ? (int?)null
                : ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectsInstalledCountInActiveGroups]);
            var total = row[SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInActiveGroups] == DBNull.Value
                ? (int?)null
                : ConvertHelper.ParseInt(row[SPSArticleClassBaseColumnDefinitions.UEMObjectsTotalCountInActiveGroups]);
            decimal? progress = null;
            // Progress stays null when either count is missing or total is zero or negative; this
            // also keeps the division below from ever dividing by zero.
            if (installed != null && total != null && total > 0)
            {
                // The multiplication by 100 happens in int before the result is divided by the
                // decimal total, so the fractional part of the percentage is kept.
                progress = (100 * installed) / (decimal) total;
            }
            var result = new UEMObjectRolloutProgressGeneralDomain
            {
                SysObjectID = ConvertHelper.ParseGuid(row[SPSArticleClassBaseColumnDefinitions.ObjectID]), 
                ID = ConvertHelper.ParseGuid(row[SPSArticleClassBaseColumnDefinitions.ID]),
                RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                {
                    Installed = installed,
                    Total = total,
                    Progress = progress
                }
            };
            return result;
        }

        /// <summary>
        /// Persists one item into the rollout fragment of its object, creating that fragment on
        /// first use and overwriting it afterwards.
        /// </summary>
        private void ProcessObjectRolloutProgressGeneral(UEMObjectRolloutProgressGeneralDomain objectInfo)
        {
            var fragmentName = ServiceStoreDataDefinitions.UEMObjectsRolloutProgressGeneral.ToDescriptionString();
            // Loads the object unsecured with LockForUpdate, so the row stays locked until the
            // transaction opened by Process ends.
            var objectRequest = new ObjectRequest(SPSDataEngineSchemaReader.TypeGetIDFromName(OBJECTS_TYPE), objectInfo.SysObjectID, FragmentSelectOption.Specified)
                                    {
                                        IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.UnSecure, 
                                        LockForUpdate = true
                                    };
            var fragmentRequest = new FragmentRequestBase(fragmentName, ColumnSelectOption.Specified, string.Empty);

            objectRequest.FragmentRequestList.Add(fragmentRequest);
            objectRequest.Load();

            var spsObject = objectRequest.SpsObject;
            // If the object is not found or is empty, the method returns and nothing is written
            // for that item; no error is raised.
            if (spsObject == null || spsObject.IsEmpty) return;

            var row = spsObject[fragmentName];
            // A null fragment means the object has never been calculated, or that Clean has
            // removed its rows since.
            if (row == null)
            {
                // The row is filled before AddFragment, so the fragment is attached with its
                // values already set.
                row = spsObject.CreateFragment(fragmentName);
                this.MapUEMObjectRolloutProgressGeneralToRow(objectInfo, row);
                spsObject.AddFragment(fragmentName, row);
            }
            else
            {
                this.MapUEMObjectRolloutProgressGeneralToRow(objectInfo, row);
            }

            // This write belongs to the caller's transaction scope and is only kept if that scope
            // is completed.
            spsObject.Update();
        }

        /// <summary>
        /// Null values are written as DBNull, which the existing-values mapper turns back into null
        /// on reading.
        /// </summary>
        private void MapUEMObjectRolloutProgressGeneralToRow(UEMObjectRolloutProgressGeneralDomain item, DataRow row)
        {
            row["Installed"] = item.RolloutProgressValues.Installed != null ? (object)item.RolloutProgressValues.Installed.Value : DBNull.Value;
            row["Total"] = item.RolloutProgressValues.Total != null ? (object)item.RolloutProgressValues.Total.Value : DBNull.Value;
            row["Progress"] = item.RolloutProgressValues.Progress != null ? (object)item.RolloutProgressValues.Progress.Value : DBNull.Value;
        }

        /// <summary>
        /// Every caller in this class uses the default ReadCommitted isolation level.
        /// </summary>
        private SPSTransactionScope CreateNewTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            var transactionOptions = new SPSTransactionOptions(isolationLevel);

            return new SPSTransactionScope(SPSTransactionScopeOption.Required, transactionOptions);
        }

        /// <summary>
        /// Recalculates and stores progress only for the given object IDs.
        /// </summary>
        public void Calculate(IEnumerable<System.Guid> serviceObjIds)
        {
            var items = this.GetNew(serviceObjIds);
            Process(items);
        }

        /// <summary>
        /// Recalculates and stores progress for every object the unfiltered query returns.
        /// </summary>
        public void Calculate()
        {
            var items = this.GetNew();
            this.Process(items);
        }

        /// <summary>
        /// Each object gets its own transaction, so objects already processed stay committed if a
        /// later one throws. The exception then leaves the loop and the remaining objects are not
        /// processed.
        /// </summary>
        private void Process(IEnumerable<UEMObjectRolloutProgressGeneralDomain> objectInfos)
        {
            foreach (var objectInfo in objectInfos)
            {
                using (var transaction = this.CreateNewTransaction())
                {
                    this.ProcessObjectRolloutProgressGeneral(objectInfo);

                    // Only reached when processing did not throw; disposing the scope without
                    // Complete does not commit.
                    transaction.Complete();
                }
            }
        }

        #region Clean

        /// <summary>
        /// Deletes every stored rollout row with no filter; the next Calculate recreates the rows
        /// through the CreateFragment path.
        /// </summary>
        public void Clean()
        {
            using (var transaction = this.CreateNewTransaction())
            {
                string query = string.Format(
                    @"
                    DELETE FROM {0}",
                        ServiceStoreDataDefinitions.UEMObjectsRolloutProgressGeneral.ToDescriptionString());

                // The statement runs as a direct database command inside the transaction, not
                // through the object layer used by ProcessObjectRolloutProgressGeneral.
                var command = new DirectDbCommand(query);
                command.Execute();
                transaction.Complete();
            }
        }

        #endregion

        /// <summary>
        /// Each ID is quoted and the IDs are joined with commas; IDs a and b produce
        /// [Expression-ObjectID] in ('a','b').
        /// </summary>
        private IEnumerable<UEMObjectRolloutProgressGeneralDomain> GetNew(IEnumerable<System.Guid> serviceObjIds)
        {
            string objIds = string.Join(",", serviceObjIds.Select(id => string.Format("'{0}'", id)));
            this._objectRolloutProgressGeneralContainerNew.WhereClause = string.Format("[Expression-ObjectID] in ({0})", objIds);
            return ServiceStoreASQLQueryExecutor.Execute(this._objectRolloutProgressGeneralContainerNew);
        }

        private IEnumerable<UEMObjectRolloutProgressGeneralDomain> GetNew()
        {
            // The filter must be cleared because the container is shared; otherwise the ID list
            // from an earlier filtered call would still apply.
            this._objectRolloutProgressGeneralContainerNew.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(this._objectRolloutProgressGeneralContainerNew);
        }

        /// <summary>
        /// Returns the stored values for the given objects without recalculating anything; the
        /// filter is built the same way as in GetNew.
        /// </summary>
        public IEnumerable<UEMObjectRolloutProgressGeneralDomain> Get(IEnumerable<System.Guid> serviceObjIds)
        {
            string objIds = string.Join(",", serviceObjIds.Select(id => string.Format("'{0}'", id)));
            this._objectRolloutProgressGeneralContainerExisting.WhereClause = string.Format("[Expression-ObjectID] in ({0})", objIds);
            return ServiceStoreASQLQueryExecutor.Execute(this._objectRolloutProgressGeneralContainerExisting);
        }

        public IEnumerable<UEMObjectRolloutProgressGeneralDomain> Get()
        {
            // Resets the filter left behind by any earlier filtered Get, so that all stored rows
            // are returned.
            this._objectRolloutProgressGeneralContainerExisting.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(this._objectRolloutProgressGeneralContainerExisting);
        }
    }
}
