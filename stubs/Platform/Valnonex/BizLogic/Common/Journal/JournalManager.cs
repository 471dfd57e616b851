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
    }
}
