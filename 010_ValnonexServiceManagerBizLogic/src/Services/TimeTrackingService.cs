/*
 * Reads time-tracking records from the SPSActivityClassTimeTracking class and maps them to record
 * contracts, and writes edits to a single record back. Every read builds a FragmentRequestBase
 * with a shared column list and a custom Where text, calls Load, and projects the rows of the
 * first table in the loaded DataSet. The manager view adds two extra columns to the shared list.
 * The update path first reads the old values from the stored fragment, then writes the new values
 * and saves them. It then compares old and new values and, only when automatic tracking is on for
 * the record's user, adds a journal entry that describes the change.
 */
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using Valnonex.Common;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using Valnonex.Resources;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    using Valnonex.Contracts.Platform.Data;

    public class TimeTrackingService : ITimeTrackingService
    {
        /// <summary>
        /// Receives the journal entry that an update creates when it changes the activity type or
        /// the duration.
        /// </summary>
        private readonly IJournalService _journalService;
        /// <summary>
        /// Checked on each update to decide whether the record gets the ManuallyChanged flag and
        /// whether a journal entry is written.
        /// </summary>
        private readonly IAutoTimeTrackingService _autoTimeTrackingService;

        /// <summary>
        /// Appended to the base columns only by the manager query. Team joins, with ", " between
        /// them, the names of role memberships of the record's user that the current user manages.
        /// The substring starting at position 3 drops the leading ", ", so ", A, B" becomes "A, B".
        /// ISNULL turns no match into an empty string.
        /// </summary>
        private readonly List<string> _extendedColumns = new List<string>
        {
            "User.LastName + isnull(', ' + User.FirstName, '') as Member",
            "ISNULL(substring(combine([SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] as f,', ' + f.Members.Name, f.MemberOf = base.[User] and f.Members.ManagedBy=CurrentUserID()),3,1000),'') as Team"

        };

        /// <summary>
        /// Shared by all three read methods, so the row mappers depend on these aliases.
        /// ReportedTime formats the float minutes as hours, minutes and seconds. For example, 75.25
        /// gives 75 / 60 = 1 h, 75 - 60 = 15 m, and 0.25 / (1/60) = 15 s, which produces "1h : 15m
        /// : 15s".
        /// </summary>
        private readonly string[] _baseColumns = {
            "Minutes",
            "CreatedDate",
            "ActivityType.DisplayString as Activity",
            "T(SPSActivityClassBase).TicketNumber + ': ' + T(SPSActivityClassBase).Subject as Details",
            "T(SPSActivityClassBase).ID as ActivityID",
            "ActivityType",
            "[Expression-ObjectID] as ObjectID",
            "ID",
            "User as UserId",
            "Begin as StartReport",
            "[End] as EndReport",
            "Description",
            "ManuallyChanged",
            "CAST((CAST(Minutes, integer) / 60), string) + 'h : ' + CAST((CAST(Minutes, integer) - ((CAST(Minutes, integer) / 60) * 60)), string) + 'm : ' + CAST(CAST((Minutes - CAST(Minutes, integer))/(1.0/60), integer), string) + 's' as ReportedTime"
        };


        public TimeTrackingService(IJournalService journalService, IAutoTimeTrackingService autoTimeTrackingService)
        {
            _journalService = journalService;
            _autoTimeTrackingService = autoTimeTrackingService;
        }

        public IEnumerable<PersonalTimeTrackingRecord> CollectTimeReportedByUser(Guid userId)
        {
            return CollectTimeReportedByUser(userId, 0);
        }

        /// <summary>
        /// A timeSpan of 0 or less means no date filter, so every record of the user is returned.
        /// For example, 7 keeps records whose Begin falls in the last seven days or whose End is
        /// later than seven days ago. A record that spans that boundary is therefore still
        /// included.
        /// </summary>
        public IEnumerable<PersonalTimeTrackingRecord> CollectTimeReportedByUser(Guid userId, int timeSpan)
        {
            var request = new FragmentRequestBase("SPSActivityClassTimeTracking", ColumnSelectOption.Custom, String.Join(", ", _baseColumns)) { Where = timeSpan > 0 ? String.Format("(Begin >= DateAdd(day, -{0} , getDate()) or [End] > DateAdd(day, -{1}, getDate())) and User = '{2}'", timeSpan, timeSpan, userId) : String.Format("User = '{0}'", userId) };
            request.Load();
            // Looked up once and reused for every row, rather than once per row inside the
            // projection.
            var recordDisplayName = GRM.GetString(typeof(TimeTrackingService), "RecordDisplayName");

            // The projection is deferred, so rows are mapped only when the caller enumerates the
            // result. Nullable text columns become empty strings, and the Details text doubles as
            // the display name.
            return request.DataSet.Tables[0].AsEnumerable().Select(row => new PersonalTimeTrackingRecord
            {
                ActivityType = row.Field<string>("Activity") ?? String.Empty,
                ActivityId = row.Field<Guid>("ActivityID"),
                UserId = row.Field<Guid>("UserId"),
                ActivityTypeValue = Convert.ToInt32(row["ActivityType"]),
                CreatedDate = Convert.ToDateTime(row["CreatedDate"]),
                Description = row.Field<string>("Description") ?? String.Empty,
                Details = row.Field<string>("Details") ?? String.Empty,
                Minutes = row.Field<float>("Minutes"),
                ObjectId = row.Field<Guid>("ObjectID"),
                ReportedEnd = Convert.ToDateTime(row["EndReport"]),
                ReportedStart = Convert.ToDateTime(row["StartReport"]),
                ReportedTime = row.Field<string>("ReportedTime") ?? String.Empty,
                ID = row.Field<Guid>("ID"),
                DisplayName = row.Field<string>("Details") ?? String.Empty,
                ManuallyChanged = (row.Field<int>("ManuallyChanged") == 1),
                TypeDisplayName = recordDisplayName
            });
        }

        /// <summary>
        /// The Where subquery takes the member IDs of what the given user is ManagerOf, so the
        /// result holds the records of those members rather than of the manager.
        /// </summary>
        public IEnumerable<ManagerTimeTrackingRecord> CollectTimeReportedByTeamWhereManagerIsUser(Guid userId)
        {

            var request = new FragmentRequestBase("SPSActivityClassTimeTracking", ColumnSelectOption.Custom, String.Join(",", _baseColumns.Concat(_extendedColumns))) { Where = string.Format("user in subquery(SPSUserClassBase as user, user.ManagerOf.Members.ID, user.id='{0}')", userId) };
            request.Load();

            var recordDisplayName = GRM.GetString(typeof(TimeTrackingService), "RecordDisplayName");

            return request.DataSet.Tables[0].AsEnumerable().Select(row => new ManagerTimeTrackingRecord
            {
                ActivityType = row.Field<string>("Activity") ?? String.Empty,
                ActivityTypeValue = row.Field<int>("ActivityType"),
                ActivityId = row.Field<Guid>("ActivityID"),
                UserId = row.Field<Guid>("UserId"),
                CreatedDate = Convert.ToDateTime(row["CreatedDate"]),
                Description = row.Field<string>("Description") ?? String.Empty,
                Details = row.Field<string>("Details") ?? String.Empty,
                Minutes = row.Field<float>("Minutes"),
                ObjectId = row.Field<Guid>("ObjectID"),
                ReportedEnd = Convert.ToDateTime(row["EndReport"]),
                ReportedStart = Convert.ToDateTime(row["StartReport"]),
                Member = row.Field<string>("Member") ?? String.Empty,
                MemberId = row.Field<Guid>("UserId"),
                Teams = row.Field<string>("Team") ?? String.Empty,
                ReportedTime = row.Field<string>("ReportedTime") ?? String.Empty,
                ID = row.Field<Guid>("ID"),
                DisplayName = row.Field<string>("Details") ?? String.Empty,
                ManuallyChanged = (row.Field<int>("ManuallyChanged") == 1),
                TypeDisplayName = recordDisplayName
            });
        }

        /// <summary>
        /// Filters on the record ID and returns the first row through First, which throws
        /// InvalidOperationException when no record matches. TypeDisplayName is not set on this
        /// path.
        /// </summary>
        public TimeTrackingRecordBase RecordDetails(Guid recordId)
        {
            var request = new FragmentRequestBase("SPSActivityClassTimeTracking", ColumnSelectOption.Custom, String.Join(", ", _baseColumns)) { Where = String.Format("Id = '{0}'", recordId) };
            request.Load();

            // Values are read by converting cell text, and only Details is checked for DBNull
            // before use.
            return request.DataSet.Tables[0].AsEnumerable().Select(row => new PersonalTimeTrackingRecord
            {
                ActivityType = row["Activity"].ToString(),
                ActivityId = Guid.Parse(row["ActivityID"].ToString()),
                UserId = Guid.Parse(row["UserId"].ToString()),
                ActivityTypeValue = Convert.ToInt32(row["ActivityType"]),
                CreatedDate = Convert.ToDateTime(row["CreatedDate"]),
                Description = row["Description"].ToString(),
                Details = row["Details"] == DBNull.Value ? String.Empty : row["Details"].ToString(),
                Minutes = (float)row["Minutes"],
                ObjectId = Guid.Parse(row["ObjectID"].ToString()),
                ReportedEnd = Convert.ToDateTime(row["EndReport"]),
                ReportedStart = Convert.ToDateTime(row["StartReport"]),
                ReportedTime = row["ReportedTime"].ToString(),
                ID = Guid.Parse(row["ID"].ToString()),
                DisplayName = row["Details"] == DBNull.Value ? String.Empty : row["Details"].ToString(),
                ManuallyChanged = (row.Field<int>("ManuallyChanged") == 1)
            }).First();
        }

        public bool UpdateTimeTrackingRecord(Guid recordId, TimeTrackingRecordBase record)
        {
            // Loads the stored fragment so that its current values can be kept as the old side of
            // the comparison before they are overwritten.
            var sf = FragmentRequest.GetSPSFragment(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassTimeTracking"), recordId);

            var userAllowsAutomaticTimeTracking = _autoTimeTrackingService.IsEnabled(record.UserId);

            // When an old value cannot be parsed, the fallback is Others for the activity type and
            // DateTime.MinValue for Begin and End.
            var oldActivityType = ConvertHelper.ParseInt(sf["ActivityType"], (int)ActivityType.Others);
            var newActivityType = record.ActivityTypeValue;

            DateTime? oldStart = ConvertHelper.ParseDateTime(sf["Begin"], DateTime.MinValue);
            DateTime? newStart = record.ReportedStart;
            DateTime? oldEnd = ConvertHelper.ParseDateTime(sf["End"], DateTime.MinValue);
            DateTime? newEnd = record.ReportedEnd;

            var oldDuration = Convert.ToSingle(sf["Minutes"]);
            var newDuration = record.Minutes;

            // The manual-change flag is set only for users who have automatic tracking on.
            if (userAllowsAutomaticTimeTracking)
            {
                sf["ManuallyChanged"] = true;
            }
            // The record is saved before any change is detected, so an edit is stored even when no
            // journal entry follows.
            sf["Minutes"] = record.Minutes;
            sf["Begin"] = record.ReportedStart;
            sf["End"] = record.ReportedEnd;
            sf["Description"] = record.Description;
            sf["ActivityType"] = record.ActivityTypeValue;

            sf.Update();

            var changeResult = TimeTrackingHelper.CheckTimeTrackingRecord(oldActivityType, newActivityType, oldStart, newStart, oldEnd, newEnd, oldDuration, newDuration);

            // Returns early when nothing relevant changed or when the user has no automatic
            // tracking. In every case that returns, the result is true.
            if (changeResult.ResultType != CheckTimeTrackingRecordResultType.Changed || !userAllowsAutomaticTimeTracking)
            {
                return true;
            }

            var actLogEntryActivityTypeChange = GRM.GetString(typeof(TimeTrackingService), "ChangeTTRecordActivityTypeManually");
            var actLogEntryDurationChange = GRM.GetString(typeof(TimeTrackingService), "ChangeTTRecordDurationTypeManually");

            // Despite its name, this is a plain string that is built up by concatenation.
            var journalDescriptionStringBuilder = string.Empty;

            if ((changeResult.ResultChanges & CheckTimeTrackingRecordChanges.ActivityType) == CheckTimeTrackingRecordChanges.ActivityType)
            {
                journalDescriptionStringBuilder = string.Format(actLogEntryActivityTypeChange,
                                                                TimeTrackingHelper.GetActivityTypeDisplayName(changeResult.OldActivityType),
                                                                TimeTrackingHelper.GetActivityTypeDisplayName(changeResult.NewActivityType));
            }

            // When both the activity type and the duration changed, the two messages are joined by
            // an HTML line break, with the activity type text first.
            if ((changeResult.ResultChanges & CheckTimeTrackingRecordChanges.Duration) == CheckTimeTrackingRecordChanges.Duration)
            {
                if (journalDescriptionStringBuilder.Length > 0)
                {
                    journalDescriptionStringBuilder += "<br />";
                }
                journalDescriptionStringBuilder += string.Format(actLogEntryDurationChange,
                                                                 TimeTrackingHelper.ConvertDurationToTimeSpan(changeResult.OldDuration, true),
                                                                 TimeTrackingHelper.ConvertDurationToTimeSpan(changeResult.NewDuration, true));
            }

            // The journal entry is attached to the updated record's type and object, and its
            // author is the interactive user rather than the record's user.
            var journal = TimeTrackingHelper.CreateTimeTrackingJournalEntity(sf.TypeID, sf.ObjectID, journalDescriptionStringBuilder, SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID, (int)JournalTypes.Type304);
            _journalService.AddJournalEntry(journal);

            return true;
        }
    }
}
