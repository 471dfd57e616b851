/*
 * Reshapes the second table of the data set that the provider returns for a class into a map from
 * owner ID to localized attributes. Rows are grouped by their Owner column. Each column other than
 * ID, Owner and LCID becomes one attribute, and its translations are the group's non-null cells,
 * each tagged with its row's LCID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// Reads the localized attributes of a class: the class's "-CI" table holds one row per owner and
    /// language (Owner, LCID) and one column per localized attribute.
    /// </summary>
    internal static class LocalizationReader
    {
        public static Dictionary<Guid, LocalizationDataAttribute[]> Read(IDbProvider dbProvider, string className, string where = null)
        {
            var data = dbProvider.GetDataAndLocalization(className, "ID", where);
            var result = new Dictionary<Guid, LocalizationDataAttribute[]>();
            // With fewer than two tables there is no localization table to read, so the caller
            // gets an empty map.
            if (data.Tables.Count < 2)
                return result;
            var table = data.Tables[1];
            var attributes = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)
                .Where(c => !new[] { "ID", "Owner", "LCID" }.Contains(c, StringComparer.OrdinalIgnoreCase)).ToArray();
            foreach (var owner in table.Rows.Cast<DataRow>().GroupBy(r => (Guid)r["Owner"]))
            {
                // For example, an owner with two rows where only one has a Title value gets a
                // Title attribute with one translation.
                result[owner.Key] = attributes.Select(a => new LocalizationDataAttribute
                {
                    AttributeName = a,
                    Translations = owner.Where(r => !(r[a] is DBNull))
                        .Select(r => new LocalizationStringValue { Lcid = Convert.ToInt32(r["LCID"]), Value = r[a].ToString() }).ToArray()
                }).ToArray();
            }
            return result;
        }
    }
}
