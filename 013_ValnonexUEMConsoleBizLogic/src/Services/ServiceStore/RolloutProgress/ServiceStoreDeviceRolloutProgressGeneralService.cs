/*
 * Computes and stores rollout progress for each device. Two query containers read device data: the
 * "new" one reads installed and total counts over active groups and derives a percentage, and the
 * "existing" one reads back the values already stored in the rollout-progress fragment. Calculate
 * runs the new query, for all devices or for a list of ids, and in a separate transaction per
 * device writes installed, total and progress into the device's fragment. Get returns the stored
 * values, and Clean empties the fragment table. Both containers are reused fields whose
 * WhereClause is overwritten before each query, so concurrent queries on one instance share the
 * same filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.Actions;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;
using Valnonex.UEMConsole.Common.Services.ServiceStore;
using Valnonex.UEMConsole.Common.Const.ColumnDefinitionsName.cs;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore.RolloutProgress;
using Valnonex.UEMConsole.Domain.Models.RolloutProgress;
using Valnonex.Common;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Transaction;
using talnerex.SPS.DataLayer.Security;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress
{
    public class ServiceStoreDeviceRolloutProgressGeneralService : IServiceStoreDeviceRolloutProgressGeneralService
    {
        /// <summary>
        /// Schema type name, resolved to a type id each time a device object is loaded for update.
        /// </summary>
        private const string DEVICES_TYPE = "SPSComputerType";

        /// <summary>
        /// Built once in the constructor and reused; GetNew overwrites its WhereClause on every
        /// call.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMDeviceRolloutProgressGeneralDomain> _deviceRolloutProgressGeneralContainerNew;
        /// <summary>
        /// Built once in the constructor and reused; Get overwrites its WhereClause on every call.
        /// </summary>
        private ServiceStoreASQLQueryContainer<UEMDeviceRolloutProgressGeneralDomain> _deviceRolloutProgressGeneralContainerExisting;

        public ServiceStoreDeviceRolloutProgressGeneralService()
        {
            InitDeviceRolloutProgressGeneralContainer();
            InitDeviceRolloutProgressGeneralContainerExisting();
        }

        private void InitDeviceRolloutProgressGeneralContainerExisting()
        {
            _deviceRolloutProgressGeneralContainerExisting = new ServiceStoreASQLQueryContainer<UEMDeviceRolloutProgressGeneralDomain>(
                ServiceStoreDataDefinitions.Device,
                new List<string>
                {
                    SPSComputerClassBaseColumnDefinitions.ObjectID,
                    SPSComputerClassBaseColumnDefinitions.ID,
                    SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralInstall,
                    SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralTotal,
                    SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralProgress,
                },
                MapRowToUEMDeviceRolloutProgressGeneralExisting
                );
        }

        /// <summary>
        /// Maps a row of stored fragment values; a DBNull in installed, total or progress stays
        /// null rather than becoming zero.
        /// </summary>
        private UEMDeviceRolloutProgressGeneralDomain MapRowToUEMDeviceRolloutProgressGeneralExisting(DataRow row)
        {
            int? installed = row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralInstall] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralInstall]);
            int? total = row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralTotal] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralTotal]);
            decimal? progress = row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralProgress] == DBNull.Value ? (decimal?)null : ConvertHelper.ParseDecimal(row[SPSComputerClassBaseColumnDefinitions.UEMDeviceRolloutProgressGeneralProgress]);

            var deviceInfo = new UEMDeviceRolloutProgressGeneralDomain()
            {
                SysObjectID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ObjectID]),
                ID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ID]),
                RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                {
                    Installed = installed,
                    Total = total,
                    Progress = progress
                }
            };

            return deviceInfo;
        }

        /// <summary>
        /// Builds the container for freshly computed values, mapping each row with a lambda that
        /// applies the same progress rule as MapRowToUEMDeviceRolloutProgressGeneral.
        /// </summary>
        private void InitDeviceRolloutProgressGeneralContainer()
        {
            Func<DataRow, UEMDeviceRolloutProgressGeneralDomain> mapRowToDeviceGeneral = row =>
            {
                int? installed = row[SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups]);
                int? total = row[SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups]);
                decimal? progress = null;
                // Progress is a decimal percentage, left null when either count is missing or
                // total is zero; e.g. 3 installed of 8 gives 100*3/8 = 37.5. The product 100 *
                // installed is computed as int before the decimal division.
                if (installed.HasValue && total.HasValue && total.Value > 0) progress = (100 * installed.Value / (decimal?)total.Value);

                var deviceInfo = new UEMDeviceRolloutProgressGeneralDomain()
                {
                    SysObjectID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ObjectID]),
                    ID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ID]),
                    RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                    {
                        Installed = installed,
                        Total = total,
                        Progress = progress
                    }
                };

                return deviceInfo;
            };

            _deviceRolloutProgressGeneralContainerNew = new ServiceStoreASQLQueryContainer<UEMDeviceRolloutProgressGeneralDomain>(
                ServiceStoreDataDefinitions.Device,
                new List<string>
                {
                    SPSComputerClassBaseColumnDefinitions.ObjectID,
                    SPSComputerClassBaseColumnDefinitions.ID,
                    SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups,
                    SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups,
                },
                mapRowToDeviceGeneral
                );
        }

        /// <summary>
        /// Same mapping and progress rule as the lambda passed to the new-values container.
        /// </summary>
        private UEMDeviceRolloutProgressGeneralDomain MapRowToUEMDeviceRolloutProgressGeneral(DataRow row)
        {
            int? installed = row[SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDevicesInstalledCountInActiveGroups]);
            int? total = row[SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[SPSComputerClassBaseColumnDefinitions.UEMDevicesTotalCountInActiveGroups]);
            decimal? progress = null;
            if (installed.HasValue && total.HasValue && total.Value > 0) progress = (100 * installed.Value / (decimal?)total.Value);

            var deviceInfo = new UEMDeviceRolloutProgressGeneralDomain()
            {
                SysObjectID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ObjectID]),
                ID = ConvertHelper.ParseGuid(row[SPSComputerClassBaseColumnDefinitions.ID]),
                RolloutProgressValues = new UEMBaseRolloutProgressValuesDomain
                {
                    Installed = installed,
                    Total = total,
                    Progress = progress
                }
            };

            return deviceInfo;
        }

        /// <summary>
        /// Writes one device's computed values into its rollout-progress fragment; it runs inside
        /// the per-device transaction opened by Process.
        /// </summary>
        private void ProcessDeviceRolloutProgressGeneral(UEMDeviceRolloutProgressGeneralDomain deviceInfo)
        {
            var fragmentName = ServiceStoreDataDefinitions.DeviceRolloutProgressGeneral.ToDescriptionString();

            // Loads the device with an update lock so the read-then-write on this object is held
            // for the transaction; the load is marked as not secured.
            ObjectRequest objRequest = new ObjectRequest(
               SPSDataEngineSchemaReader.TypeGetIDFromName(DEVICES_TYPE),
                 deviceInfo.SysObjectID,
                 FragmentSelectOption.ReadOnlyFragmentSelect
             )
            {
                IsSecured = IsSecured.NotSecured,
                LockForUpdate = true
            };

            FragmentRequestBase fragmentRequestBase = new FragmentRequestBase(fragmentName, ColumnSelectOption.AllColumns, string.Empty);
            objRequest.FragmentRequestList.Add(fragmentRequestBase);
            objRequest.Load();

            SPSObject spsObject = objRequest.SpsObject;

            // A device that cannot be loaded or loads empty is skipped without writing anything.
            if (spsObject == null || spsObject.IsEmpty)
                return;

            DataRow fragment = spsObject[fragmentName];

            if (fragment == null) //This fragment defined on Device, but missing on this object 
            {
                fragment = spsObject.CreateFragment(fragmentName);
                MapUEMDeviceRolloutProgressGeneralToRow(deviceInfo, fragment);
                spsObject.AddFragment(fragmentName, fragment);
            }
            else
            {
                MapUEMDeviceRolloutProgressGeneralToRow(deviceInfo, fragment);
            }

            // Saves the fragment, whether it was just added or changed in place.
            spsObject.Update();
        }

        /// <summary>
        /// Writes to the fixed columns Installed, Total and Progress; null values become DBNull, so
        /// a missing count clears the stored value instead of keeping the old one.
        /// </summary>
        private void MapUEMDeviceRolloutProgressGeneralToRow(UEMDeviceRolloutProgressGeneralDomain item, DataRow row)
        {
            row["Installed"] = item.RolloutProgressValues.Installed ?? (object)DBNull.Value;
            row["Total"] = item.RolloutProgressValues.Total ?? (object)DBNull.Value;
            row["Progress"] = item.RolloutProgressValues.Progress ?? (object)DBNull.Value;
        }

        /// <summary>
        /// RequiresNew starts an independent transaction, at ReadCommitted unless another isolation
        /// level is passed.
        /// </summary>
        private SPSTransactionScope CreateNewTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            SPSTransactionOptions transactionOptions = new SPSTransactionOptions(isolationLevel);
            return new SPSTransactionScope(SPSTransactionScopeOption.RequiresNew, transactionOptions);
        }

        /// <summary>
        /// Recalculates every device returned by the unfiltered new-values query.
        /// </summary>
        public void Calculate()
        {
            var deviceInfos = GetNew();
            Process(deviceInfos);
        }

        /// <summary>
        /// Recalculates only the devices whose object ids are given, using the same per-device
        /// write path.
        /// </summary>
        public void Calculate(IEnumerable<Guid> deviceObjIds)
        {
            var deviceInfos = GetNew(deviceObjIds);
            Process(deviceInfos);
        }

        /// <summary>
        /// Each device gets its own transaction, so an exception partway through stops the loop but
        /// leaves devices completed earlier written.
        /// </summary>
        private void Process(IEnumerable<UEMDeviceRolloutProgressGeneralDomain> deviceInfos)
        {
            foreach (var deviceInfo in deviceInfos)
            {
                using (var transaction = CreateNewTransaction())
                {
                    ProcessDeviceRolloutProgressGeneral(deviceInfo);
                    transaction.Complete();
                }
            }
        }

        /// <summary>
        /// Deletes every row of the rollout-progress fragment table in one transaction; the table
        /// name comes from the enum value's description.
        /// </summary>
        public void Clean()
        {
            using (var transaction = CreateNewTransaction())
            {
                var strQuery = $@"
                    DELETE FROM {ServiceStoreDataDefinitions.DeviceRolloutProgressGeneral.ToDescriptionString()}";

                var command = new DirectDbCommand(strQuery);
                command.Execute();
                transaction.Complete();
            }
        }

        private IEnumerable<UEMDeviceRolloutProgressGeneralDomain> GetNew(IEnumerable<Guid> deviceObjIds)
        {
            // Builds a quoted, comma-separated list such as '...','...' from the Guid strings; an
            // empty id list produces the filter "in ()".
            var idsString = String.Join(",", deviceObjIds.Select(id => String.Format("'{0}'", id.ToString())));
            _deviceRolloutProgressGeneralContainerNew.WhereClause = String.Format(@"[Expression-ObjectID] in ({0})", idsString);
            return ServiceStoreASQLQueryExecutor.Execute(_deviceRolloutProgressGeneralContainerNew);
        }

        /// <summary>
        /// Same id filter as GetNew, but on the existing-values container, so it returns the stored
        /// installed, total and progress.
        /// </summary>
        public IEnumerable<UEMDeviceRolloutProgressGeneralDomain> Get(IEnumerable<Guid> deviceObjIds)
        {
            var idsString = String.Join(",", deviceObjIds.Select(id => String.Format("'{0}'", id.ToString())));
            _deviceRolloutProgressGeneralContainerExisting.WhereClause = String.Format(@"[Expression-ObjectID] in ({0})", idsString);
            return ServiceStoreASQLQueryExecutor.Execute(_deviceRolloutProgressGeneralContainerExisting);
        }

        private IEnumerable<UEMDeviceRolloutProgressGeneralDomain> GetNew()
        {
            // Clearing the filter removes any id list left by an earlier call on this container.
            _deviceRolloutProgressGeneralContainerNew.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(_deviceRolloutProgressGeneralContainerNew);
        }

        public IEnumerable<UEMDeviceRolloutProgressGeneralDomain> Get()
        {
            // Clearing the filter removes any id list left by an earlier Get call.
            _deviceRolloutProgressGeneralContainerExisting.WhereClause = string.Empty;
            return ServiceStoreASQLQueryExecutor.Execute(_deviceRolloutProgressGeneralContainerExisting);
        }
    }
}
