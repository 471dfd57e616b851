// Stand-in for the application platform: stores journal entries in the data layer's JournalEntry table.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Stubs.Data;
using Valnonex.Contracts.Platform.Journal;

namespace Valnonex.BizLogic.Common.Journal
{
    /// <summary>
    /// One row per entry in JournalEntry(ID, ObjectID, TypeID, Action, Creator, Comments, CreatedDate,
    /// Parameters); Parameters holds the entry's parameters as a JSON object of name to stored value.
    /// The table is made on first use when the seed has none.
    /// </summary>
    public static class JournalManager
    {
        public static Guid AddJournalEntry(JournalEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            SqlDb.Execute("CREATE TABLE IF NOT EXISTS JournalEntry (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, ObjectID UNIQUEIDENTIFIER COLLATE NOCASE, "
                + "TypeID UNIQUEIDENTIFIER COLLATE NOCASE, Action INT, Creator UNIQUEIDENTIFIER COLLATE NOCASE, Comments TEXT, CreatedDate DATETIME, Parameters TEXT)", null);
            var id = Guid.NewGuid();
            var parameters = entry.Parameters.ToDictionary(p => p.Name, p => p.StoredValue);
            SqlDb.Execute("INSERT INTO JournalEntry (ID, ObjectID, TypeID, Action, Creator, Comments, CreatedDate, Parameters) "
                + "VALUES (@id, @obj, @type, @action, @creator, @comments, @date, @params)", new Dictionary<string, object>
            {
                { "@id", id }, { "@obj", entry.ObjectID }, { "@type", entry.TypeID }, { "@action", entry.Action },
                { "@creator", entry.Creator }, { "@comments", entry.Comments }, { "@date", DateTime.UtcNow },
                { "@params", JsonConvert.SerializeObject(parameters) },
            });
            return id;
        }

        /// <summary>
        /// The user's draft (not yet published) entry on the object. Every entry this store holds is published
        /// (drafts are not kept), so there is none: null.
        /// </summary>
        public static JournalEntry GetUserNotPublishedEntry(Guid objectId, Guid userId) => null;

        /// <summary>
        /// The object's entries, oldest first, that match the SQL condition <paramref name="where"/> (over the
        /// JournalEntry columns); the stand-in has no hidden entries, so showHidden changes nothing.
        /// </summary>
        public static IList<JournalObjectEntry> GetObjectEntries(Guid objectId, bool showHidden, string where)
        {
            if (!SqlDb.TableExists("JournalEntry")) return new List<JournalObjectEntry>();
            var rows = SqlDb.Query("SELECT * FROM JournalEntry WHERE ObjectID = @obj" + (string.IsNullOrEmpty(where) ? "" : " AND (" + where + ")") + " ORDER BY CreatedDate",
                new Dictionary<string, object> { { "@obj", objectId } });
            return rows.Rows.Cast<System.Data.DataRow>().Select(r => new JournalObjectEntry
            {
                FullHeader = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm} {1}", r["CreatedDate"], r["Creator"]).Trim(),
                Body = r["Comments"] as string ?? string.Empty,
            }).ToList();
        }
    }
}
