/*
 * Reads and writes user profiles in SPSUserClassBase and reads calendar entries from
 * SPSCalendarEntryClassBase through the Sql helper of RepositoryBase, mapping DataRows to UserInfo
 * and CalendarEntryInfo. A user is matched either by object ID or by row ID, and an empty ID
 * stands for the current identity. Optional columns are read through Text or through column
 * checks, so a schema without them yields null or default values instead of failing.
 */
namespace Valnonex.Pandora.Persistence
{
    using System;
    using System.Data;
    using System.Linq;
    using talnerex.SPS.Security;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// The users' profiles in class SPSUserClassBase (by object or fragment ID; Guid.Empty: the signed-in user; Id is the fragment ID) and
    /// their calendar entries in SPSCalendarEntryClassBase (column User) where the database has that class.
    /// </summary>
    public class UserProfileRepository : RepositoryBase, IUserProfileRepository
    {
        public UserProfileRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public UserInfo GetUserInfo(Guid userId = default(Guid))
        {
            // An empty ID is replaced by the current identity's user object ID; when there is no
            // current identity, the value stays empty.
            if (userId == Guid.Empty)
                userId = SpsIdentity.Current?.UserObjectID ?? Guid.Empty;
            // The same parameter is compared with both the object ID and the row ID, so either key
            // finds the profile. The first matching row wins, and no match returns null.
            DataRow row = Sql("SELECT * FROM SPSUserClassBase WHERE [Expression-ObjectID] = @user OR ID = @user", ("@user", userId)).Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null)
                return null;
            // ID and Expression-ObjectID are cast directly and must be present and non-null. State
            // and Language are optional: a missing column or NULL gives 0 and Guid.Empty.
            return new UserInfo
            {
                Id = (Guid)row["ID"],
                ObjectID = (Guid)row["Expression-ObjectID"],
                FirstName = Text(row, "FirstName"),
                LastName = Text(row, "LastName"),
                Email = Text(row, "MailAddress"),
                Phone = Text(row, "Phone"),
                Photo = Text(row, "Photo"),
                State = row.Table.Columns.Contains("State") && !row.IsNull("State") ? Convert.ToInt32(row["State"]) : 0,
                LanguageId = row.Table.Columns.Contains("Language") && !row.IsNull("Language") ? (Guid)row["Language"] : Guid.Empty,
            };
        }

        public void SaveUserInfo(UserInfo info)
        {
            // Only the four contact fields are written, and the row is matched by ObjectID or by
            // Id, so a UserInfo carrying either one finds it; whether any row changed is not
            // checked.
            Sql("UPDATE SPSUserClassBase SET FirstName = @first, LastName = @last, MailAddress = @mail, Phone = @phone WHERE [Expression-ObjectID] = @user OR ID = @id",
                ("@first", info.FirstName), ("@last", info.LastName), ("@mail", info.Email), ("@phone", info.Phone), ("@user", info.ObjectID), ("@id", info.Id));
        }

        public CalendarEntryInfo[] GetCalendarEntries(Guid userId, DateTime? dateFrom, DateTime? dateTo)
        {
            // The table is looked up in sqlite_master, the SQLite catalogue. When the class table
            // does not exist, an empty array is returned instead of a failing query.
            if (Sql("SELECT COUNT(*) FROM sqlite_master WHERE name = 'SPSCalendarEntryClassBase'").Rows[0][0] is var n && Convert.ToInt32(n) == 0)
                return new CalendarEntryInfo[0];
            // An entry is kept when it ends (at DateTo, or at DateFrom when DateTo is NULL) on or
            // after dateFrom and starts on or before dateTo; a null bound is passed as DBNull, so
            // its test is skipped. For example, the range day 5 to day 10 keeps an entry for days
            // 1–6 and a one-day entry on day 8 with no DateTo, but not an entry ending on day 4.
            return Sql("SELECT * FROM SPSCalendarEntryClassBase WHERE [User] = @user AND (@from IS NULL OR COALESCE(DateTo, DateFrom) >= @from) AND (@to IS NULL OR DateFrom <= @to) ORDER BY DateFrom",
                    ("@user", userId), ("@from", (object)dateFrom ?? DBNull.Value), ("@to", (object)dateTo ?? DBNull.Value))
                .Rows.Cast<DataRow>()
                .Select(r => new CalendarEntryInfo
                {
                    Id = (Guid)r["Expression-ObjectID"],
                    Name = Text(r, "Name"),
                    DateFrom = Convert.ToDateTime(r["DateFrom"]),
                    DateTo = r.IsNull("DateTo") ? (DateTime?)null : Convert.ToDateTime(r["DateTo"]),
                    CalendarEntryType = r.IsNull("CalendarEntryType") ? 0 : Convert.ToInt32(r["CalendarEntryType"]),
                    Country = r.IsNull("Country") ? 0 : Convert.ToInt32(r["Country"]),
                })
                .ToArray();
        }

        /// <summary>
        /// A missing column gives null, and so does any non-string value, DBNull included, because
        /// of the as cast.
        /// </summary>
        private static string Text(DataRow row, string column) => row.Table.Columns.Contains(column) ? row[column] as string : null;
    }
}
