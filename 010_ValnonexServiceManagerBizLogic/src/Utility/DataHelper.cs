/*
 * Looks up service-management data through the SPS data layer and pickup tables, falling back to
 * Guid.Empty, 0 or null when nothing is found. Its main job is rebuilding an activity's pause
 * periods from the journal rows in the object's data set, with the activity's PausedMinutes as a
 * fallback when the journal yields nothing.
 */
namespace Valnonex.ServiceManager.BizLogic.Utility
{
	using System;

	using Valnonex.Contracts.Platform.Journal;
	using Valnonex.ServiceManager.BizLogic.Entities;
	using talnerex.SPS.DataLayer;

	using Valnonex.Common;
	using Valnonex.WebApi.Contracts;

	using talnerex.SPS.Contracts.ServiceManager.DataContracts;

	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using talnerex.ServiceManager.Common.DataContracts;

	internal static class DataHelper
	{
		public static readonly Guid IncidentTypeId = new Guid("fe098714-ac94-47f1-9724-df5bac86b3fb");
		public static readonly Guid ChangeTypeId = new Guid("036888d0-7e44-4e0b-8572-f53e76d10826");

		/// <summary>
		/// Константный параметр, значение которого сигнализирует о том, что добавить комментарий из списка комментариев объекта CR_Tickets
		/// </summary>
		public static readonly Guid CR_Tickets_AddedComment = new Guid("206D6B5C-1C48-E211-31BE-74F06DDE54BB");

		public const string AccountType = "SPSAccountTypeAD";

		/// <summary>
		/// Reads TypeID from the first SPSCommonClassBase row whose UsedInType equals the given ID,
		/// or returns Guid.Empty when there is none.
		/// </summary>
		internal static Guid GetTypeId(Guid objectId)
		{
			var row = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase"), "TypeID",
				string.Format("UsedInType = '{0}'", objectId)).Rows.Cast<DataRow>().FirstOrDefault();

			return row != null ? row.Field<Guid>("TypeID") : Guid.Empty;
		}

		/// <summary>
		/// Null means the pickup table is missing or has no row whose Value equals the entry type.
		/// </summary>
		public static bool? GetVisibilityInPortal(int entryType)
		{
			DataTable journalEntryTypes = talnerex.SPS.DataLayer.PickupBroker.Instance.GetPickupDataTable("SPSJournalEntryPickupType");

			if (journalEntryTypes != null)
			{
				var rows = journalEntryTypes.Select($"Value={entryType}");

				if (rows.Length != 0)
				{
					return Convert.ToBoolean(rows[0]["VisibleInPortal"]);
				}
			}

			return null;
		}

		internal static Guid GetObjectId(Guid fragmentId, string fragmentName)
		{
			DataTable result = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(fragmentName),
				"[Expression-ObjectID] AS ObjectID", string.Format(@"ID = '{0}'", fragmentId));

			return result.Rows.Count == 0 ? Guid.Empty : (Guid)result.Rows[0]["ObjectID"];
		}

		public static int GetTotalCount(Guid classId, string whereExpression)
		{
			DataTable data = FragmentRequestBase.SimpleLoad(classId, "Count(all,base.*) as number", whereExpression);
			// The count is the first column of the first row; with no rows the result is 0.
			return data.Rows.Count > 0 ? (int)data.Rows[0][0] : 0;
		}

		/// <summary>
		/// With forOla, only journal pauses strictly after OlaStartDate count, or after CreatedDate
		/// if no OLA start is set; without it every pause qualifies. A null journal table or no
		/// matching rows both lead to the fallback below.
		/// </summary>
		public static PausingPeriod[] GetPausingPeriods(SPSObject obj, bool forOla)
		{
			DataRow activity = obj["SPSActivityClassBase"];

			DateTime? olaStart = forOla ? activity.Field<DateTime?>("OlaStartDate") : null;

			DataTable journalTable = obj.ObjectDataSet.Tables[SVMConst.JournalClassName];

			PausingPeriod[] pausingPeriods = GetPausingPeriods(journalTable,
				forOla ? olaStart ?? activity.Field<DateTime>("CreatedDate") : (DateTime?)null);

			if (pausingPeriods?.Length > 0)
				return pausingPeriods;

			var loggedPausingData = activity.Field<int?>("PausedMinutes");

			// Only a positive PausedMinutes is used, as one period starting at the activity's
			// CreatedDate; for example, 45 minutes yields a single 45-minute period at creation.
			if (loggedPausingData is > 0)
			{
				var logger = LogFactory.GetLog(typeof(DataHelper));
				logger?.Warning("Unable retrieve pausing periods for activity {0}. Using fallback calculation.", activity["TicketNumber"]);

				return new[] { new PausingPeriod(activity.Field<DateTime>("CreatedDate"), loggedPausingData.Value) };
			}

			return null;
		}

		private static PausingPeriod[] GetPausingPeriods(DataTable journalTable, DateTime? olaStartDate)
		{
			// A row is kept only if its action is a pausing action, it has a CreatedDate, it lies
			// after any lower bound and its duration is positive; the result is sorted by date
			// ascending.
			return journalTable?.AsEnumerable()
				.Select(row =>
				{
					var dateTime = row.Field<DateTime?>("CreatedDate");
					var actionId = row.Field<int?>("ActivityAction") ?? 0;

					var prmJson = row.Field<string>("SolutionParams");

					// A row with no SolutionParams, or whose duration parameter is missing or not
					// an int, gets duration 0 and is dropped by the filter.
					var prm = prmJson is not null ? JournalEntryParameterCollection.Deserialize(prmJson) : null;
					var prmValue = prm?.GetParameterByName("duration") as JournalEntryParameter;

					var actDuration = prmValue?.Value is int val ? val : 0;

					return (dateTime, (ActivityAction)actionId, actDuration);
				}).
				Where((data) => HasPausingInterval(data.Item2)
				                && data.dateTime != null
				                && (olaStartDate == null || olaStartDate.Value < data.dateTime.Value)
				                && data.Item3 > 0)
				.Select(data => new PausingPeriod(data.dateTime.GetValueOrDefault(), data.Item3))
				.OrderBy(pp => pp.PausedDate)
				.ToArray();
		}

		/// <summary>
		/// Returns the newest pausing-action row without checking its duration, or null when there
		/// is none; undated rows sort last.
		/// </summary>
		public static DataRow GetLastPausingRow(DataTable journalTable)
		{
			return journalTable?.AsEnumerable()
				.Where(row => HasPausingInterval((ActivityAction)(row.Field<int?>("ActivityAction") ?? 0)))
				.OrderByDescending(row => row.Field<DateTime?>("CreatedDate"))
				.FirstOrDefault();
		}

		/// <summary>
		/// These five actions are the only ones treated as pausing.
		/// </summary>
		private static bool HasPausingInterval(ActivityAction action)
		{
			switch (action)
			{
				case ActivityAction.Pause:
				case ActivityAction.Stop:
				case ActivityAction.SuspendSolutionFinished:
				case ActivityAction.AutomaticSolutionTermination:
				case ActivityAction.IncomingCallSuspend:
					return true;
			}

			return false;
		}
	}
}
