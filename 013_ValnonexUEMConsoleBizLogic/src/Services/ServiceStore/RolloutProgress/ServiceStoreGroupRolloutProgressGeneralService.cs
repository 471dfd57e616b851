/*
 * Works out, for each assignment group, how many of its rollout records are fully complete,
 * partially complete or not started, and stores these as percentages and counts in a fragment on
 * the group object. Calculate gets the records from the injected service, either all of them or
 * only those for the given groups. Process groups them by AssignmentGroupObjectID, computes each
 * group's figures, and then writes every result inside one transaction. Each write loads the group
 * object with an update lock and then creates or overwrites its fragment. Clean empties the
 * fragment's table, and Get reads it back through a query container that the constructor builds
 * once.
 */
using Valnonex.Common;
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
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore.RolloutProgress
{
	public class ServiceStoreGroupRolloutProgressGeneralService :
		IServiceStoreGroupRolloutProgressGeneralService
	{
		/// <summary>
		/// The group type name is resolved to a type ID so that ObjectRequest can load the group
		/// object by its SysObjectID.
		/// </summary>
		private const string GROUP_TYPE = @"UEMGroupAssignmentType";
		private IServiceStoreDeviceRolloutProgressPerAssignmentGroupService _serviceStoreDeviceRolloutProgressPerAssignmentGroupService;
		/// <summary>
		/// This container is built once and reused by Get, which clears its WhereClause before each
		/// run so that no filter from an earlier run is left behind.
		/// </summary>
		private ServiceStoreASQLQueryContainer<UEMGroupRolloutProgressGeneralDomain> _groupRolloutProgressGeneralContainer;

		public ServiceStoreGroupRolloutProgressGeneralService(
			IServiceStoreDeviceRolloutProgressPerAssignmentGroupService serviceStoreDeviceRolloutProgressPerAssignmentGroupService
		)
		{
			_serviceStoreDeviceRolloutProgressPerAssignmentGroupService = serviceStoreDeviceRolloutProgressPerAssignmentGroupService;
			// The container has to exist before Get is called, so it is built here rather than on
			// first use.
			InitDeviceRolloutProgressGeneralContainer();
		}

		private void InitDeviceRolloutProgressGeneralContainer()
		{
			_groupRolloutProgressGeneralContainer = new ServiceStoreASQLQueryContainer<UEMGroupRolloutProgressGeneralDomain>(
				ServiceStoreDataDefinitions.cs_UEMGroupRolloutProgressGeneralClass,
				new List<string>
				{
					UEMGroupRolloutProgressGeneralClassColumnDefinition.ObjectID,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.ID,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyComplete,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyComplete,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStarted,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyCompleteAbsolute,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyCompleteAbsolute,
					UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStartedAbsolute
				},
				MapRowToUEMGroupRolloutProgressGeneral
				);
		}

		/// <summary>
		/// This is the row mapper that the query container uses. DBNull in a percentage or count
		/// column becomes null on the domain object, while ID and ObjectID are parsed as Guids with
		/// no DBNull check.
		/// </summary>
		private UEMGroupRolloutProgressGeneralDomain MapRowToUEMGroupRolloutProgressGeneral(DataRow row)
		{
			// Percentages are read as decimals, so any fraction saved by the calculation is kept.
			var fullyComplete = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyComplete] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyComplete]);
			var partiallyComplete = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyComplete] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyComplete]);
			var notStarted = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStarted] == DBNull.Value ? null : (decimal?)ConvertHelper.ParseDecimal(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStarted]);
			// The absolute columns hold record counts, so they are read as ints rather than
			// decimals.
			var fullyCompleteAbsolute = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyCompleteAbsolute] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyCompleteAbsolute]);
			var partiallyCompleteAbsolute = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyCompleteAbsolute] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyCompleteAbsolute]);
			var notStartedAbsolute = row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStartedAbsolute] == DBNull.Value ? (int?)null : ConvertHelper.ParseInt(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStartedAbsolute]);
			return new UEMGroupRolloutProgressGeneralDomain
			{
				ID = ConvertHelper.ParseGuid(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.ID]),
				SysObjectID = ConvertHelper.ParseGuid(row[UEMGroupRolloutProgressGeneralClassColumnDefinition.ObjectID]),
				FullyComplete = fullyComplete,
				PartiallyComplete = partiallyComplete,
				NotStarted = notStarted,
				FullyCompleteAbsolute = fullyCompleteAbsolute,
				NotStartedAbsolute = notStartedAbsolute,
				PartiallyCompleteAbsolute = partiallyCompleteAbsolute
			};
		}

		/// <summary>
		/// Writes one group's figures. Only the named fragment is requested, and the object is
		/// locked for update so that the read and the write that follows refer to the same state.
		/// </summary>
		private void ProcessUEMGroupRolloutProgressGeneral(
			UEMGroupRolloutProgressGeneralDomain groupInfo)
		{
			var fragmentName = ServiceStoreDataDefinitions.cs_UEMGroupRolloutProgressGeneralClass.ToDescriptionString();
			var request = new ObjectRequest(
					SPSDataEngineSchemaReader.TypeGetIDFromName(GROUP_TYPE),
					groupInfo.SysObjectID,
					FragmentSelectOption.r_UseOverriddenFragmentListForRequest)
			{
				IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.i_IsNotObjectSecured,
				LockForUpdate = true,
			};
			var fragmentRequest = new FragmentRequestBase(
				fragmentName,
				ColumnSelectOption.r_AllColumns);
			request.FragmentRequestList.Add(fragmentRequest);
			request.Load();
			var spsObject = request.SpsObject;

			// If no group object exists for this SysObjectID, the figures are dropped without any
			// error and nothing is written.
			if (spsObject == null || spsObject.IsEmpty) return;
			var row = spsObject[fragmentName];

			// A group with no fragment row yet gets a new one, which is filled before it is
			// attached. An existing row is overwritten in place. Both paths end in the same Update
			// call.
			if (row == null)
			{
				row = spsObject.CreateFragment(fragmentName);
				MapUEMGroupRolloutProgressGeneralToRow(groupInfo, row);
				spsObject.AddFragment(fragmentName, row);
			}
			else
			{
				MapUEMGroupRolloutProgressGeneralToRow(groupInfo, row);
			}
			spsObject.Update();
		}

		/// <summary>
		/// Only the six figure columns are written. A null value becomes DBNull, which clears the
		/// stored column. ID and ObjectID are not touched.
		/// </summary>
		private void MapUEMGroupRolloutProgressGeneralToRow(
			UEMGroupRolloutProgressGeneralDomain item, DataRow row)
		{
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyComplete] =
				item.FullyComplete == null ? (object)DBNull.Value : item.FullyComplete.Value;
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyComplete] =
				item.PartiallyComplete == null ? (object)DBNull.Value : item.PartiallyComplete.Value;
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStarted] =
				item.NotStarted == null ? (object)DBNull.Value : item.NotStarted.Value;
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.FullyCompleteAbsolute] =
				item.FullyCompleteAbsolute == null ? (object)DBNull.Value : item.FullyCompleteAbsolute.Value;
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.PartialyCompleteAbsolute] =
				item.PartiallyCompleteAbsolute == null ? (object)DBNull.Value : item.PartiallyCompleteAbsolute.Value;
			row[UEMGroupRolloutProgressGeneralClassColumnDefinition.NotStartedAbsolute] =
				item.NotStartedAbsolute == null ? (object)DBNull.Value : item.NotStartedAbsolute.Value;
		}

		/// <summary>
		/// Defaults to ReadCommitted. Process and Clean both use this default.
		/// </summary>
		private SPSTransactionScope CreateNewTransaction(
			IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
		{
			var options = new SPSTransactionOptions(isolationLevel);
			return new SPSTransactionScope(SPSTransactionScopeOption.Required, options);
		}

		public void Calculate()
		{
			// Recomputes every assignment group returned by the service.
			var infos = _serviceStoreDeviceRolloutProgressPerAssignmentGroupService.Get();
			Process(infos);
		}

		public void Calculate(IEnumerable<Guid> groupObjIds)
		{
			// A group ID that has no records yields no grouping in Process, so its stored figures
			// are left unchanged rather than reset.
			var infos = _serviceStoreDeviceRolloutProgressPerAssignmentGroupService.GetByGroups(groupObjIds);
			Process(infos);
		}

		/// <summary>
		/// All figures are computed before the transaction opens, so the transaction covers only
		/// the writes. If any write throws, Complete is never reached and none of the group updates
		/// are committed.
		/// </summary>
		private void Process(IEnumerable<Domain.Models.RolloutProgress.UEMRolloutProgressPerAssignmentGroupDomain> infos)
		{
			var result = new List<UEMGroupRolloutProgressGeneralDomain>();
			var grouped_ByAssignmentGroup = infos.GroupBy(x => x.AssignmentGroupObjectID);

			foreach (var group in grouped_ByAssignmentGroup)
			{
				result.Add(GetGroupRolloutProgress(group));
			}

			using (var transaction = CreateNewTransaction())
			{
				foreach (var item in result)
				{
					ProcessUEMGroupRolloutProgressGeneral(item);
				}
				transaction.Complete();
			}
		}

		/// <summary>
		/// Each record is classified from its Total and Installed values. Fully complete means
		/// Installed equals Total and Total is not zero. Partial means the two differ and Installed
		/// is above zero. Not started means the two differ and Installed is zero. A record with
		/// Total 0 and Installed 0 fits none of these. For example, four records (3,3), (3,1),
		/// (2,0) and (0,0) give 25%, 25% and 25%, which sum to 75.
		/// </summary>
		private UEMGroupRolloutProgressGeneralDomain GetGroupRolloutProgress(
			IGrouping<Guid, UEMRolloutProgressPerAssignmentGroupDomain> deviceGroupPerAssignment)
		{
			int hundred = 100;
			// GroupBy never produces an empty grouping, so total is at least 1 and the divisions
			// below cannot divide by zero.
			int total = deviceGroupPerAssignment.Count();
			var fullyCompleteValue = deviceGroupPerAssignment.Where(x => x.RolloutProgressValues.Total == x.RolloutProgressValues.Installed && x.RolloutProgressValues.Total != 0).Count();
			var partialyCompleteValue = deviceGroupPerAssignment.Where(x => x.RolloutProgressValues.Total != x.RolloutProgressValues.Installed && x.RolloutProgressValues.Installed > 0).Count();
			var notStartedValue = deviceGroupPerAssignment.Where(x => x.RolloutProgressValues.Total != x.RolloutProgressValues.Installed && x.RolloutProgressValues.Installed == 0).Count();
			
			// The count is cast to decimal before multiplying, so 1 of 3 gives 33.333… instead of
			// being truncated to 33 by integer division.
			var fullyComplete = (decimal)fullyCompleteValue * hundred / total;
			var partialyComplete = (decimal)partialyCompleteValue * hundred / total;
			var notStarted = (decimal)notStartedValue  * hundred / total;

			return new UEMGroupRolloutProgressGeneralDomain
			{
				SysObjectID = deviceGroupPerAssignment.Key,
				FullyComplete = fullyComplete,
				PartiallyComplete = partialyComplete,
				NotStarted = notStarted,
				FullyCompleteAbsolute = fullyCompleteValue,
				NotStartedAbsolute = notStartedValue,
				PartiallyCompleteAbsolute = partialyCompleteValue
			};

		}

		/// <summary>
		/// Deletes every row in the fragment table for all groups in a single statement. Get
		/// returns nothing until Calculate runs again.
		/// </summary>
		public void Clean()
		{
			using (var transaction = CreateNewTransaction())
			{
				var sql = string.Format(@"
                    DELETE FROM {0}", ServiceStoreDataDefinitions.cs_UEMGroupRolloutProgressGeneralClass.ToDescriptionString());
				var command = new DirectDbCommand(sql);
				command.Execute();
				transaction.Complete();
			}
		}

		public IEnumerable<UEMGroupRolloutProgressGeneralDomain> Get()
		{
			// An empty WhereClause makes the query return every stored row.
			_groupRolloutProgressGeneralContainer.WhereClause = string.Empty;
			return ServiceStoreASQLQueryExecutor.Execute(_groupRolloutProgressGeneralContainer);
		}
	}
}
