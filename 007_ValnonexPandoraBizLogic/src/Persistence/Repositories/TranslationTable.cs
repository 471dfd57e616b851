using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// The translations of one column of a table, kept in its localization table "Table-CI"
    /// (Owner = the row's ID, LCID, the column).
    /// </summary>
    internal static class TranslationTable
    {
        /// <summary>The translations by owner (none when the table has no localization table or column).</summary>
        public static Dictionary<Guid, List<LocalizationStringValue>> Read(IDbProvider db, string table, string column)
        {
            var result = new Dictionary<Guid, List<LocalizationStringValue>>();
            string ci = table + "-CI";
            if (!Stubs.Data.SqlDb.TableExists(ci) || !Stubs.Data.SqlDb.Columns(ci).Contains(column, StringComparer.OrdinalIgnoreCase))
                return result;
            foreach (DataRow row in db.ExecuteQuery($"SELECT Owner, LCID, [{column}] AS Value FROM [{ci}] WHERE [{column}] IS NOT NULL").Rows)
            {
                var owner = (Guid)row["Owner"];
                if (!result.TryGetValue(owner, out var list)) result[owner] = list = new List<LocalizationStringValue>();
                list.Add(new LocalizationStringValue { Lcid = Convert.ToInt32(row["LCID"]), Value = row["Value"].ToString() });
            }
            return result;
        }

        /// <summary>
        /// The translations of an owner; the text stored in the row itself stands for the original
        /// language when no translation of that language is stored.
        /// </summary>
        public static LocalizationStringValue[] Of(Dictionary<Guid, List<LocalizationStringValue>> translations, Guid owner, string original)
        {
            var list = translations.TryGetValue(owner, out var found) ? found.ToList() : new List<LocalizationStringValue>();
            if (original != null && list.All(t => t.Lcid != LocalizationItem.OriginalLcid))
                list.Insert(0, new LocalizationStringValue { Lcid = LocalizationItem.OriginalLcid, Value = original });
            return list.ToArray();
        }
    }
}
