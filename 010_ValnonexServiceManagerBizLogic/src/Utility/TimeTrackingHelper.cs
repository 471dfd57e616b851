/*
 * Compares time-tracking records and formats values for journal entries. The record overload looks
 * up the old record by Id: a missing one yields IsNew, otherwise the value overload marks Changed
 * and sets flags for activity-type and duration changes. The other methods build an
 * AddJournalEntryInfo, render minutes as hours, minutes and seconds, and resolve activity-type
 * display names.
 */
namespace Valnonex.ServiceManager.BizLogic.Utility
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Valnonex.Contracts.Platform.Data;
	using Valnonex.ServiceManager.BizLogic.Entities;
	using talnerex.SPS.Contracts.ServiceManager.DataContracts;
	using talnerex.SPS.DataLayer;

	internal static class TimeTrackingHelper
	{
		public static CheckTimeTrackingRecordResult CheckTimeTrackingRecord(
			ActivityTimeTrackingFragment newRecord,
			IEnumerable<ActivityTimeTrackingFragment> oldRecords)
		{
			var result = new CheckTimeTrackingRecordResult
			{
				ResultType = CheckTimeTrackingRecordResultType.NoChanges,
				NewActivityType = newRecord.ActivityType,
				NewDuration = newRecord.Minutes
			};

			// Only the first old record with a matching Id is compared.
			var oldRecord = oldRecords.FirstOrDefault(oldRec => oldRec.Id == newRecord.Id);

			if (oldRecord == null)
			{
				result.ResultType = CheckTimeTrackingRecordResultType.IsNew;
			}
			else
			{
				// On this path NewActivityType and NewDuration are filled only when a change is
				// detected, unlike the IsNew path.
				return CheckTimeTrackingRecord(oldRecord.ActivityType, newRecord.ActivityType,
							oldRecord.Begin, newRecord.Begin,
							oldRecord.End, newRecord.End,
							oldRecord.Minutes, newRecord.Minutes);
			}

			return result;
		}

		public static CheckTimeTrackingRecordResult CheckTimeTrackingRecord(
			int oldActivityType,
			int newActivityType,
			DateTime? oldBegin,
			DateTime? newBegin,
			DateTime? oldEnd,
			DateTime? newEnd,
			float oldDuration,
			float newDuration)
		{
			var result = new CheckTimeTrackingRecordResult
			{
				ResultType = CheckTimeTrackingRecordResultType.NoChanges,
			};

			if (oldActivityType != newActivityType)
			{
				result.ResultChanges = CheckTimeTrackingRecordChanges.ActivityType;
				result.ResultType = CheckTimeTrackingRecordResultType.Changed;

				result.OldActivityType = oldActivityType;
				result.NewActivityType = newActivityType;
			}

			// A different begin or end counts as a duration change even when the minutes are
			// equal.
			var dateChanged = oldBegin != newBegin ||
							 oldEnd != newEnd;

			// Because float.Epsilon is the smallest positive float, any nonzero difference counts
			// as a change.
			var durationChanged = Math.Abs(oldDuration - newDuration) > float.Epsilon;

			if (dateChanged || durationChanged)
			{
				// The flag is added with |=, so a record whose activity type and duration both
				// changed carries both flags.
				result.ResultChanges |= CheckTimeTrackingRecordChanges.Duration;
				result.ResultType = CheckTimeTrackingRecordResultType.Changed;

				result.OldDuration = oldDuration;
				result.NewDuration = newDuration;
			}

			return result;
		}


		public static AddJournalEntryInfo CreateTimeTrackingJournalEntity(Guid typeId, Guid objectId,
			string comments, Guid creatorId, int entryType)
		{
			// Portal visibility falls back to false when the pickup lookup returns null.
			return new AddJournalEntryInfo
			{
				TypeId = typeId,
				ObjectId = objectId,
				Comments = comments,
				Creator = creatorId,
				EntryType = entryType,
				VisibleInPortal = DataHelper.GetVisibilityInPortal(entryType) ?? false,
				SkipRaiseCoRuEvent = true
			};
		}

		/// <summary>
		/// Example: 125.5 minutes gives hours 2, minutes floor(5.5) = 5 and seconds floor(0.5 × 60)
		/// = 30, so "02h:05m:30s", or "02h:05m" without seconds.
		/// </summary>
		public static string ConvertDurationToTimeSpan(float totalMinutes, bool withSeconds = true)
		{
			double hours = Math.Floor(totalMinutes / 60);
			double mins = totalMinutes - (hours * 60);
			mins = Math.Floor(mins);

			var secondsStr = withSeconds
							 ? $":{Math.Floor((totalMinutes - Math.Floor(totalMinutes)) * 60):00}s"
							 : "";

			return $"{hours:00}h:{mins:00}m{secondsStr}";
		}

		public static string GetActivityTypeDisplayName(int activityType)
		{
			var serviceTypesDataTable = PickupBroker.Instance.GetPickupDataTable("SVMActivityPickupActivityType");

			if (serviceTypesDataTable != null)
			{
				var rows = serviceTypesDataTable.Select($"Value={activityType}");

				if (rows.Length > 0)
				{
					return rows[0]["DisplayString"].ToString();
				}
			}

			// Without a pickup row the enum name is used, or "Unknown (ActivityTypeList) n" for an
			// undefined value.
			return GetEnumValueName<ActivityTypeList>(activityType);
		}

		public static string GetEnumValueName<T>(object value) where T : Enum
		{
			var enumType = typeof(T);

			return Enum.IsDefined(enumType, value)
				? Enum.GetName(enumType, value)
				: $"Unknown ({enumType.Name}) {value}";
		}
	}
}
